using System.Collections.Generic;
using System.Collections;
using System.Xml;
using SLTMTitleRunTime;
using SLTMTitleCommon;
using LordeVan.DataSources;

namespace LordeVan
{
    /// <summary>
    /// Template Title object view/edition.
    /// </summary>
    internal class TemplateTitleObject : TitleObjectWrapper
    {
        private List<TemplateTitleElement> _titleElements = new List<TemplateTitleElement>();

        /// <summary>
        /// Slot order is preview first, then broadcast. Building preview first and broadcast second
        /// makes regions with the same name share one element.
        /// </summary>
        public TemplateTitleObject(TitlesTemplate titleTemplate, TitleObject preivewTitleObject, TitleObject titleObject)
            : base(titleTemplate.StartEvent, new TitleObject[] { preivewTitleObject, titleObject })
        {
            TitlesTemplate = titleTemplate;
            UpdateElements(ViewMode.Preview);
            UpdateElements(ViewMode.Broadcast);
        }

        public TemplateTitleObject(TitlesTemplate titleTemplate, XmlNode xmlObject)
            : base(titleTemplate.StartEvent, 2, xmlObject)
        {
            TitlesTemplate = titleTemplate;

            // A DataSource child marks a complex task, and any TitleElement children are then
            // ignored. If Id or Column is missing or not an int, HasComplexTask is still true but
            // DataSource stays null. An Id that is not a GUID throws FormatException.
            XmlNode xmlTask = XmlHelper.GetFirtsElementByName(xmlObject.ChildNodes, "DataSource");
            if (xmlTask != null)
            {
                HasComplexTask = true;
                XmlAttribute pathAttribute = XmlHelper.GetAttributeByName(xmlTask, "Id");
                int column;
                if (pathAttribute != null &&
                    XmlHelper.GetIntAttribute(xmlTask, "Column", out column))
                {
                    SourceColumn = column;
                    DataSource = MainForm.Project.DataSources.GetDataSourceById(new System.Guid(pathAttribute.Value));
                }
            }
            else
            {
                foreach (XmlNode node in xmlObject.ChildNodes)
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, "TitleElement", true) == 0)
                    {
                        // HasComplexTask is set false only when at least one TitleElement exists.
                        HasComplexTask = false;
                        _titleElements.Add(new TemplateTitleElement(this, node));
                    }
            }
        }

        /// <summary>
        /// List of title elements.
        /// </summary>
        public List<TemplateTitleElement> TitleElements
        {
            get
            {
                return _titleElements;
            }
        }

        /// <summary>
        /// Titles template.
        /// </summary>
        public TitlesTemplate TitlesTemplate { get; private set; }

        /// <summary>
        /// Gets or sets the current task string.
        /// </summary>
        public override string Task
        {
            get
            {
                // Null when there is no source or selected row, or when the column falls outside
                // that row. For example, column 3 of a 3-value row gives null.
                if (DataSource == null ||
                    DataSource.SelectedRow == null ||
                    SourceColumn < 0 ||
                    SourceColumn >= DataSource.SelectedRow.Length)
                    return null;
                return DataSource.SelectedRow[SourceColumn];
            }
            // Assignments are ignored. The text always comes from the data source row.
            set
            {
            }
        }

        /// <summary>
        /// Indicates whether the object has a task from the title data source or not.
        /// </summary>
        public override bool IsTaskSet
        {
            get
            {
                // Depends only on DataSource, not on HasComplexTask.
                return DataSource != null;
            }
        }

        /// <summary>
        /// Data source the task is using.
        /// </summary>
        public DataSource DataSource { get; private set; }

        /// <summary>
        /// Source column used for task.
        /// </summary>
        public int SourceColumn { get; private set; }

        /// <summary>
        /// Updates the title object.
        /// </summary>
        public override bool UpdateTitleObject(TitleProjectMgr titleProjectMgr, ViewMode mode)
        {
            if (base.UpdateTitleObject(titleProjectMgr, mode))
            {
                UpdateElements(mode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the title object.
        /// </summary>
        public override XmlNode Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode xmlTitleObject = base.Save(xmlParent, baseDirectory);
            // Writes only one kind, matching what the XML constructor reads back: a DataSource
            // element (none while no source is set) or the title elements.
            if (HasComplexTask)
            {
                // Save the complex task
                if (DataSource != null)
                {
                    XmlNode xmlDataSource = xmlTitleObject.AppendChild(xmlParent.OwnerDocument.CreateElement("DataSource"));
                    XmlHelper.AppendAttribute(xmlDataSource, "Id", DataSource.Id.ToString());
                    XmlHelper.AppendAttribute(xmlDataSource, "Column", SourceColumn.ToString());
                }
            }
            else
            {
                // Save title elements
                foreach (TemplateTitleElement titleElement in _titleElements)
                    titleElement.Save(xmlTitleObject, baseDirectory);
            }

            return xmlTitleObject;
        }

        /// <summary>
        /// Set a task for the title object.
        /// If the column is out of range it will return false.
        /// </summary>
        /// <param name="dataSource">Data source.</param>
        /// <param name="column">Source column.</param>
        /// <returns>True if the task was set.</returns>
        public bool SetComplexTask(DataSource dataSource, int column)
        {
            // A null source clears the task and resets the column to 0, but still marks the task
            // as complex.
            if (dataSource == null)
            {
                DataSource = null;
                SourceColumn = 0;
            }
            else
            {
                // The column is checked against the header count. Task checks it again against the
                // selected row's length.
                if (column < 0 || column >= dataSource.GetHeadersCount())
                    return false;

                DataSource = dataSource;
                SourceColumn = column;
            }
            HasComplexTask = true;

            return true;
        }

        /// <summary>
        /// Sets the title elements tasks.
        /// </summary>
        /// <param name="titleElements">Array of title elements.</param>
        /// <returns>True if all the elements could be set.</returns>
        public bool SetElementsTasks(TemplateTitleElement[] titleElements)
        {
            if (titleElements != null)
            {
                // Elements are matched by name, and elements with no match keep their task. The
                // first failed SetTask returns false. Elements set before it stay set, and
                // HasComplexTask is left unchanged.
                for (int i = 0; i < titleElements.Length; i++)
                    foreach (TemplateTitleElement titleElement in _titleElements)
                        if (titleElement.Name == titleElements[i].Name &&
                            !titleElement.SetTask(titleElements[i].DataSource, titleElements[i].SourceColumn))
                            return false;
            }
            HasComplexTask = false;

            return true;
        }

        /// <summary>
        /// Gets the enumerator that goes thru the elements.
        /// </summary>
        /// <returns>Title elements enumerator.</returns>
        public override IEnumerator GetElementsEnumerator()
        {
            return _titleElements.GetEnumerator();
        }

        /// <summary>
        /// Rebuilds the list in the region order of this mode. An existing element with the same
        /// name is reused and given this mode's region, so one element holds both modes. Elements
        /// whose name is gone are dropped.
        /// </summary>
        private void UpdateElements(ViewMode mode)
        {
            SLTMTitleCommon.TitleRegionsCollection.ITitleRegionsCollectionEnumerator enumerator = ((TitleRegionsCollection)this[mode]).GetEnumerator();
            enumerator.Reset();

            List<TemplateTitleElement> oldTitleElements = _titleElements;
            _titleElements = new List<TemplateTitleElement>();
            while (enumerator.MoveNext())
            {
                bool found = false;
                foreach (TemplateTitleElement titleElement in oldTitleElements)
                    if (titleElement.Name == enumerator.Current.Name)
                    {
                        titleElement[mode] = enumerator.Current as TitleRegionRunTime;
                        // Removing from the list being enumerated is allowed only because the loop
                        // breaks right after. It also keeps a second region with the same name
                        // from matching this element.
                        oldTitleElements.Remove(titleElement);
                        _titleElements.Add(titleElement);
                        found = true;
                        break;
                    }

                if (!found)
                {
                    // A new element gets only this mode's region. The other mode stays null until
                    // that mode is updated.
                    if (mode == ViewMode.Preview)
                        _titleElements.Add(new TemplateTitleElement(this, new TitleRegionRunTime[] { enumerator.Current as TitleRegionRunTime, null }));
                    else
                        _titleElements.Add(new TemplateTitleElement(this, new TitleRegionRunTime[] { null, enumerator.Current as TitleRegionRunTime }));
                }
            }
        }

        /// <summary>
        /// Gets a title element by its name.
        /// </summary>
        /// <param name="name">Name of the title element.</param>
        /// <returns>Title element or null if no object was found.</returns>
        public TemplateTitleElement GetElementByName(string name)
        {
            foreach (TemplateTitleElement titleElement in _titleElements)
            {
                // Returns the first exact, case-sensitive match.
                if (titleElement.Name == name)
                    return titleElement;
            }
            return null;
        }
    }
}
