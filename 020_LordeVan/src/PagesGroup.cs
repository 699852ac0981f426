using System;
using System.Collections.Generic;
using System.Xml;

 namespace LordeVan
{
    /// <summary>
    /// Represents a collection of PagesGroup's objects.
    /// </summary>
    internal class PagesGroupCollection : System.Collections.CollectionBase
    {
       
        /// <summary>
        /// Adds a pagesGroup to collection.
        /// </summary>
        /// <param name="pagesGroup">A pagesGroup to add.</param>
        public void Add(PagesGroup pagesGroup)
        {
            List.Add(pagesGroup);
        }

        /// <summary>
        /// Removes a pagesGroup from collection.
        /// </summary>
        /// <param name="pagesGroup">A pagesGroup to remove.</param>
        public void Remove(PagesGroup pagesGroup)
        {
            List.Remove(pagesGroup);
        }

        /// <summary>
        /// Called by V2SProject when titles page added or removed from project.
        /// </summary>
        public void UpdatePages()
        {
            // Forwards to every group so each one rebuilds its page list.
            foreach (PagesGroup group in List)
            {
                group.UpdatePages();
            }
        }

        /// <summary>
        /// Returns the collections PagesGroup item wich has a specified Guid Id value.
        /// </summary>
        public PagesGroup this[Guid index]
        {
            get
            {
                // Linear search by Id; returns null when no group has that Id.
                foreach (PagesGroup Group in List)
                {
                    if (Group.Id == index)
                        return Group;
                }
                return null;
            }
        }

    }


    /// <summary>
    /// Represents a collection and attributies of pages of the group.
    /// </summary>
    internal class PagesGroup : System.Collections.CollectionBase
    {
        private string _name;
        private List<string> _pageNames = new List<string>();
        /// <summary>
        /// Three columns with default widths 150, 75 and 75; the array length also caps how many
        /// Column elements the XML constructor reads.
        /// </summary>
        private int[] _columns = new int[] { 150, 75, 75 };

        /// <summary>
        /// Constructs a PagesGroup class instance with default properties values.
        /// </summary>
        /// <param name="name">A string that represents the name of the group.</param>
        public PagesGroup(string name)
        {
            _name = name;
            Id = Guid.NewGuid();
            ViewMode = ListViewMode.GraphicsMode;
        }

        /// <summary>
        /// Constructs a PagesGroup class with specified properties values.
        /// </summary>
        /// <param name="info">An initial properties values.</param>
        public PagesGroup(PagesGroup info)
        {
            _name = info.Name;
            // Only the name is taken from info; the new group gets its own Id, GraphicsMode,
            // default widths and no pages.
            Id = Guid.NewGuid();
            ViewMode = ListViewMode.GraphicsMode;
        }

        /// <summary>
        /// Constructs a PagesGroup class with specified properties values from xml file.
        /// </summary>
        /// <param name="xmlPagesGroup">A System.Xml.XmlNode type object.</param>
        public PagesGroup(XmlNode xmlPagesGroup)
        {
            // Id and Name are read outside any try block, so a malformed Id stops construction,
            // unlike ViewMode and column widths, which fall back to defaults.
            Id = new Guid(XmlHelper.GetAttributeByName(xmlPagesGroup, "Id").Value);
            _name = XmlHelper.GetAttributeByName(xmlPagesGroup, "Name").Value;
            try
            {
                int _viewMode = Convert.ToInt32(XmlHelper.GetAttributeByName(xmlPagesGroup, "ViewMode").Value);
                // Any value other than GraphicsMode or ExcelMode becomes GraphicsMode; a missing
                // or non-numeric attribute reaches the catch with the same result.
                if ((_viewMode != (int)ListViewMode.GraphicsMode) && (_viewMode != (int)ListViewMode.ExcelMode))
                {
                    _viewMode = (int)ListViewMode.GraphicsMode;
                }
                ViewMode = (ListViewMode)_viewMode;
            }
            catch
            {
                ViewMode = ListViewMode.GraphicsMode;
            }
            // index counts Column elements in document order; the first three fill _columns and
            // later ones are ignored.
            int index = 0;
            foreach (XmlNode node in xmlPagesGroup.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    if ((index < _columns.Length) && (node.Name == "Column"))
                    {
                        try
                        {
                            int width = Convert.ToInt32(XmlHelper.GetAttributeByName(node, "Width").Value);
                            // A zero or negative width keeps the default, an unreadable one
                            // becomes 50. Example: widths "200", "0", "x" give { 200, 75, 50 }.
                            if (width > 0)
                                _columns[index] = width;
                        }
                        catch
                        {
                            _columns[index] = 50;
                        }
                        // Advanced even after a failed parse, so each Column keeps its position.
                        ++index;
                    }
                    else if ((MainForm.Project.ProjectVersion == "1.0") && node.Name == "Page")
                    {
                        string name = XmlHelper.GetAttributeByName(node, "Name").Value;
                        _pageNames.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Called by V2SProject when titles page added or removed from project.
        /// </summary>
        public void UpdatePages()
        {
            // Snapshot of the pages held now, taken before the list is cleared below.
            TitlesPage[] pages = new TitlesPage[this.List.Count];
            int pagesIndex = 0;
            foreach (TitlesPage page in this.List)
            {
                pages.SetValue(page, pagesIndex++);
            }
            List.Clear();
            // The list is rebuilt in _pageNames order, each name looked up in the snapshot; pages
            // whose names are not in _pageNames follow in their previous order.
            foreach (string name in _pageNames)
            {
                TitlesPage found = Array.Find(pages, delegate(TitlesPage s)
                {
                    return s.Name == name;
                });
                if ((found != null) && !List.Contains(found))
                    List.Add(found);
            }
            foreach (TitlesPage page in pages)
            {
                if (!List.Contains(page))
                    List.Add(page);
            }
        }

        /// <summary>
        /// Gets or sets a string value that represents the name of the group.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // NameChanged fires only on a real change, with this group as sender and null
                // event args.
                if (_name != value)
                {
                    _name = value;
                    if (this.NameChanged != null)
                    {
                        NameChanged(this, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets a Guid identifier of the group.
        /// </summary>
        public Guid Id
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a group view mode.
        /// </summary>
        public ListViewMode ViewMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets an integer array of the groups columns width.
        /// </summary>
        public int[] Columns
        {
            get
            {
                // Returns the internal array itself, so writing an element changes the width that
                // Save writes.
                return _columns;
            }
        }
        
        /// <summary>
        /// Occurs when name group changed.
        /// </summary>
        public event EventHandler NameChanged;


        /// <summary>
        /// Adds page to group.
        /// </summary>
        /// <param name="page">Titles page to add.</param>
        public void Add(TitlesPage page)
        {
            // A page already in the group is ignored, so each page appears at most once.
            if (!List.Contains(page))
            {
                List.Add(page);
            }
        }

        /// <summary>
        /// Inserts titles page to list view items collection of group at specified location.
        /// </summary>
        /// <param name="index">The zero-based index location where page is inserted.</param>
        /// <param name="page">A titles page to insert.</param>
        public void Insert(int index, TitlesPage page)
        {
            // Same rule as Add: a page already present is neither inserted again nor moved.
            if (!List.Contains(page))
            {
                List.Insert(index, page);
            }
        }

        /// <summary>
        /// Moves down a titles page in group.
        /// </summary>
        /// <param name="index">The zero-based index of titles page to move.</param>
        public void MoveDown(int index)
        {
            // The page is removed first, so index + 1 counts in the shortened list. Example: [A,
            // B, C] with index 0 becomes [B, A, C]; index 2 leaves it unchanged. Index must lie in
            // 0..Count-1.
            TitlesPage page = (TitlesPage)this.List[index];
            List.RemoveAt(index);
            if (index + 1 >= List.Count)
            {
                List.Add(page);
            }
            else
            {
                List.Insert(index + 1, page);
            }
        }

        /// <summary>
        /// Moves up a titles page in group.
        /// </summary>
        /// <param name="index">The zero-based index of titles page to move.</param>
        public void MoveUp(int index)
        {
            // Moves the page above index down into its place, which lifts the page at index by
            // one. Example: [A, B, C] with index 2 becomes [A, C, B]. Index must lie in
            // 1..Count-1; 0 makes List[-1] throw.
            TitlesPage page = (TitlesPage)List[index - 1];
            List.RemoveAt(index - 1);
            if (index >= List.Count)
            {
                List.Add(page);
            }
            else
            {
                List.Insert(index, page);
            }
        }

        /// <summary>
        /// Removes a specified page from group.
        /// </summary>
        /// <param name="page">A titles page to remove.</param>
        public void Remove(TitlesPage page)
        {
            List.Remove(page);
        }

        /// <summary>
        /// Gets a zero-based item index by specified titles page.
        /// </summary>
        /// <param name="page">A titles page represented in group as item.</param>
        /// <returns>Returns a zero-based item index of specified titles page in group or -1 if group not contain a specified titles page.</returns>
        public int IndexOf(TitlesPage page)
        {
            return List.IndexOf(page);
        }

        /// <summary>
        /// Gets a titles page item of group by it.
        /// </summary>
        /// <param name="index">A zero-based item index.</param>
        /// <returns>Returns a titles page attached to specified index in group.</returns>
        public TitlesPage this[int index]
        {
            get
            {
                return (TitlesPage)List[index];
            }
        }
        
        /// <summary>
        /// Determines whether group contains specified titles page.
        /// </summary>
        /// <param name="page">Titles page to locate in the group.</param>
        public bool Contains(TitlesPage page)
        {
            return List.Contains(page);
        }


        /// <summary>
        /// This method is EXTERNAL. SLTitler project uses it for saving project to xml file.
        /// </summary>
        /// <param name="xmlParent">A current instance of System.Xml.XmlNode that is the parent of the new node.</param>
        public void Save(XmlNode xmlParent)
        {
            // xmlParent must be a node inside a document; an XmlDocument itself has a null
            // OwnerDocument.
            XmlNode xmlPagesGroup = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("PagesGroup"));
            XmlHelper.AppendAttribute(xmlPagesGroup, "Id", Id.ToString());
            XmlHelper.AppendAttribute(xmlPagesGroup, "Name", _name);
            XmlHelper.AppendAttribute(xmlPagesGroup, "ViewMode", ((int)ViewMode).ToString());
            // Always writes one Column element per width, three in all, in the order the XML
            // constructor reads them back.
            foreach (int width in _columns)
            {
                XmlHelper.AppendAttribute(xmlPagesGroup.AppendChild(xmlParent.OwnerDocument.CreateElement("Column")), "Width", width.ToString());
            }
            // Page elements follow in current list order and store only the page name.
            foreach (TitlesPage page in List)
            {
                XmlHelper.AppendAttribute(xmlPagesGroup.AppendChild(xmlParent.OwnerDocument.CreateElement("Page")), "Name", page.Name);
            }
        }
    }
}
