using System;
using System.Diagnostics;
using System.IO;
using System.Xml;


namespace LordeVan
{
    /// <summary>
    /// Directory content data source
    /// </summary>
    internal class DirectoryDataSource: DataSource
    {
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="dataSource">Data source to copy</param>
        internal DirectoryDataSource(DirectoryDataSource dataSource)
            : base(dataSource)
        {
            // Rows are re-read from the folder rather than copied from the original source.
            Filter = dataSource.Filter;

            Columns = new ColumnDescription[] { new ColumnDescription(Resources.Strings.File, -1) };

            // Fill rows
            UpdateRows();

            IsModified = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Data source name</param>
        /// <param name="path">Data source path</param>
        /// <param name="filter">Content filter</param>
        internal DirectoryDataSource(string name, string path, string filter)
            : base(name, path)
        {
            Filter = filter;

            Columns = new ColumnDescription[] { new ColumnDescription(Resources.Strings.File, -1) };

            // Fill rows
            UpdateRows();

            IsModified = false;
        }

        /// <summary>
        /// Constructor from XmlNode
        /// </summary>
        /// <param name="xmlDataSource">XmlNode to read from</param>
        /// <param name="baseDirectory">Base directory of project</param>
        internal DirectoryDataSource(XmlNode xmlDataSource, string baseDirectory)
            : base(xmlDataSource, baseDirectory)
        {
            Filter = XmlHelper.GetAttributeByName(xmlDataSource, "Filter").Value;

            // This columns should exist
            if (Columns != null && Columns.Length > 0)
            {
                // Keep only the saved width of the first column; the single File column always
                // replaces whatever columns were read.
                Columns = new ColumnDescription[] { new ColumnDescription(Resources.Strings.File, Columns[0].Width) };
            }
            else
            {
                Columns = new ColumnDescription[] { new ColumnDescription(Resources.Strings.File, -1) };
            }

            // Update rows
            UpdateRows();

            // Reset after the rows are filled, so a freshly loaded source starts unmodified.
            IsModified = false;
        }

        /// <summary>
        /// Content filter
        /// </summary>
        internal string Filter
        {
            get;
            set;
        }

        /// <summary>
        /// Return short typename for that data source
        /// </summary>
        public override string TypeName
        {
            get { return LordeVan.Resources.Strings.DirectoryDataSource; }
        }

        /// <summary>
        /// Save data source as xml node
        /// </summary>
        /// <param name="xmlParent">Parent node</param>
        /// <param name="baseDirectory">Base directory of project</param>
        /// <returns>Xml node added in the document</returns>
        public override XmlNode Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode node = base.Save(xmlParent, baseDirectory);
            XmlHelper.AppendAttribute(node, "Type", "Directory");
            XmlHelper.AppendAttribute(node, "Filter", Filter);

            return node;
        }

        /// <summary>
        /// Save data
        /// </summary>
        /// <returns>True if save succeed</returns>
        public override bool SaveData()
        {
            // Nothing to write back, since the rows are only a listing of the folder.
            return true;
        }

        /// <summary>
        /// Update data source
        /// </summary>
        public override void UpdateData()
        {
            UpdateRows();
        }

        /// <summary>
        /// Read rows
        /// </summary>
        private void UpdateRows()
        {
            // A missing folder leaves the rows as they were rather than clearing them.
            if (!Directory.Exists(_Path))
                return;

            // Loading
            Rows.Clear();
            try
            {
                // A null or invalid filter or path throws here; the rows then stay empty because
                // they were cleared above, and the error is only traced.
                string[] fileNamesArray = Directory.GetFiles(_Path, Filter);
                for (int file = 0; file < fileNamesArray.Length; file++)
                {
                    // Each row holds one full path; GetElementDescription shows only its file
                    // name.
                    Rows.Add(new string[] { fileNamesArray[file] });
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("DirectoryDataSource.UpdateRows: " + e.Message);
                return;
            }
        }

        public override string GetElementDescription(string[] row, int column)
        {
            // An out-of-range column gives null instead of throwing.
            if (column < 0 || column >= row.Length)
                return null;

            return System.IO.Path.GetFileName(row[column]);
        }

        /// <summary>
        /// Empty datasource
        /// </summary>
        public static DirectoryDataSource Empty = new DirectoryDataSource("Empty", "", "");
    }
}
