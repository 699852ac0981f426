using System.Collections.Generic;
using System.Xml;

using LordeVan.Timers;

namespace LordeVan.DataSources
{
    /// <summary>
    /// A data source of project timers: Path is the full name of the timer the source follows
    /// (renaming that timer renames the path), and each row names one timer shown by a timer region.
    /// The rows are kept in the project file.
    /// </summary>
    internal class TimerDataSource : DataSource
    {
        internal TimerDataSource(string name, string path)
            : base(name, path)
        {
            Columns = new ColumnDescription[] { new ColumnDescription(Resources.Strings.TimerSource, -1) };
            IsModified = false;
        }

        internal TimerDataSource(TimerDataSource dataSource)
            : base(dataSource)
        {
            Source = dataSource.Source;
            IsModified = false;
        }

        /// <summary>
        /// The path is a timer name, so it is read as written rather than against the project folder.
        /// </summary>
        internal TimerDataSource(XmlNode xmlDataSource, string baseDirectory)
            : base(xmlDataSource, baseDirectory)
        {
            _Path = XmlHelper.GetAttributeByName(xmlDataSource, XmlTags.Path).Value;
            int width = Columns != null && Columns.Length > 0 ? Columns[0].Width : -1;
            Columns = new ColumnDescription[] { new ColumnDescription(Resources.Strings.TimerSource, width) };
            foreach (XmlNode xmlItem in xmlDataSource.ChildNodes)
                if (xmlItem.NodeType == XmlNodeType.Element && string.Compare(xmlItem.Name, XmlTags.Item, true) == 0)
                    Rows.Add(new string[] { XmlHelper.GetAttributeByName(xmlItem, XmlTags.Name).Value });
            IsModified = false;
        }

        /// <summary>
        /// The timer named by Path; the data sources window sets it from the project's timers.
        /// </summary>
        internal SLTimer Source { get; set; }

        public override string TypeName
        {
            get { return Resources.Strings.TimerDataSource; }
        }

        public override XmlNode Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode node = base.Save(xmlParent, baseDirectory);
            XmlHelper.AppendAttribute(node, XmlTags.Type, XmlTags.Timers);
            XmlHelper.AppendAttribute(node, XmlTags.Path, Path);
            foreach (string[] row in Rows)
                XmlHelper.AppendAttribute(node.AppendChild(node.OwnerDocument.CreateElement(XmlTags.Item)), XmlTags.Name, row[0]);
            return node;
        }

        /// <summary>
        /// Follows the timer named by Path again, once the project is open.
        /// </summary>
        public override void UpdateData()
        {
            Source = MainForm.Project._Timers[Path];
        }

        /// <summary>
        /// The rows are saved with the project, so there is no file to write.
        /// </summary>
        public override bool SaveData()
        {
            IsModified = false;
            return true;
        }
    }
}
