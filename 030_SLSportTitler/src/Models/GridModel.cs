/*
 * Holds a grid's column and row counts as Catel properties, both defaulting to 1, and stores them
 * as attributes of a Grid child element of a given XML element. Save appends a new Grid element on
 * every call, while Load reads the first Grid child and leaves the counts untouched when there is
 * none.
 */
using Catel.Data;
using System.Xml;

namespace SLSportTitler.Models
{
    class GridModel : ModelBase
    {
        static readonly int s_columnsCountDefault = 1;
        static readonly int s_rowsCountDefault = 1;

        public static readonly PropertyData ColumnsCountProperty = RegisterProperty<int>(nameof(ColumnsCount),
            typeof(int), s_columnsCountDefault);
        public int ColumnsCount
        {
            get { return GetValue<int>(ColumnsCountProperty); }
            set { SetValue(ColumnsCountProperty, value); }
        }

        public static readonly PropertyData RowsCountProperty = RegisterProperty<int>(nameof(RowsCount),
            typeof(int), s_rowsCountDefault);
        public int RowsCount
        {
            get { return GetValue<int>(RowsCountProperty); }
            set { SetValue(RowsCountProperty, value); }
        }

        static readonly string s_grid = "Grid";
        public void Save(XmlElement parentElement)
        {
            Catel.Argument.IsNotNull(() => parentElement);

            if (!(parentElement.OwnerDocument.CreateElement(s_grid) is XmlElement gridElement))
            {
                return;
            }

            gridElement.SetAttribute("ColumnsCount", ColumnsCount.ToString());
            gridElement.SetAttribute("RowsCount", RowsCount.ToString());

            parentElement.AppendChild(gridElement);
        }

        public void Load(XmlElement parentElement)
        {
            Catel.Argument.IsNotNull(() => parentElement);

            // The bare name is an XPath that matches only direct Grid children of parentElement,
            // which is where Save puts the element.
            if (!(parentElement.SelectSingleNode(s_grid) is XmlElement gridElement))
            {
                return;
            }

            int parseResult;

            // TryParse yields 0 when the attribute is missing or is not an integer, so such a
            // value sets the count to 0 rather than the default of 1.
            int.TryParse(gridElement.GetAttribute("ColumnsCount"), out parseResult);
            ColumnsCount = parseResult;

            int.TryParse(gridElement.GetAttribute("RowsCount"), out parseResult);
            RowsCount = parseResult;
        }
    }
}
