/*
 * Turns an XML string of sections, each holding Param elements, into categories of editable
 * properties, presents them to a property grid through ICustomTypeDescriptor, and writes edited
 * values back into the same XML. The constructor parses once and keeps the parsed tree in xmlDoc.
 * Each ObjectProperty keeps its Param's ParamID, and GetXml later finds that Param again inside
 * the section whose Id equals the category Id. Enum-typed parameters hold display text while being
 * edited and are turned back into stored values only when GetXml runs. GetProperties flattens all
 * categories into one list in load order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.Xml;


namespace RemultiplexerSimpleNS.PropertyGrid
{
    /// <summary>
    /// Holds the properties of one XML section; Id is the section's Id attribute and Text its Name,
    /// which forms part of each property's category heading.
    /// </summary>
    class ObjectCategory : CollectionBase
    {
        private string text;
        private string id;

        public ObjectCategory(string id, string text)
        {
            this.text = text;
            this.id = id;
        }
        public void Add(ObjectProperty Value)
        {
            List.Add(Value);
        }
        /// <summary>
        /// Removes only the first property whose Id matches, ignoring case; the break is needed
        /// because changing List while its foreach is still running makes the enumerator throw.
        /// </summary>
        public void Remove(string name)
        {
            foreach (object val in List)
            {
                ObjectProperty ps = val as ObjectProperty;
                if (ps != null)
                {
                    if (string.Compare(ps.Id, name, true) == 0)
                    {
                        List.Remove(ps);
                        break;
                    }
                }
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
        }
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Returns null if the slot holds something other than an ObjectProperty.
        /// </summary>
        public ObjectProperty this[int index]
        {
            get
            {
                return List[index] as ObjectProperty;
            }
            set
            {
                List[index] = value;
            }
        }
    }

    class ObjectClass : CollectionBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// The first property built while loading, reported to the grid as the default; stays null
        /// when no section yields a property.
        /// </summary>
        private ObjectProperty defaultProperty;
        private XmlDocument xmlDoc;
        private string _sectionTag;
        /// <summary>
        /// Set only when the constructor throws; GetXml then returns this text instead of
        /// rebuilding anything.
        /// </summary>
        private string _unparsedXml;

        /// <summary>
        /// The wrapping Root element allows xmlString to hold several top-level sections. Any parse
        /// or attribute error is swallowed, leaving whatever categories were built so far, and
        /// GetXml then returns xmlString unchanged.
        /// </summary>
        public ObjectClass(string xmlString, string sectionTag, bool isReadOnly)
        {
            _sectionTag = sectionTag;
            xmlDoc = new XmlDocument();
            defaultProperty = null;
            // Counts accepted sections so each category heading gets a position prefix; e.g. a
            // first section named Video gives "1 Video" and a second named Audio gives "2 Audio".
            int counter = 0;
            try
            {
                xmlDoc.LoadXml("<Root>" + xmlString + "</Root>");
                XmlNode xmlRoot = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Root);
                foreach (XmlNode xmlSection in xmlRoot.ChildNodes)
                {
                    // Section and Param tags are matched ignoring case; sections without an Id
                    // attribute are skipped and never become categories.
                    if (xmlSection.NodeType == XmlNodeType.Element
                        && string.Compare(xmlSection.Name, _sectionTag, true) == 0)
                    {
                        XmlAttribute xmlIdAttr = XmlHelper.GetAttributeByName(xmlSection, XmlTags.Id);
                        if (xmlIdAttr != null)
                        {
                            XmlAttribute xmlNameAttr = XmlHelper.GetAttributeByName(xmlSection, XmlTags.Name);
                            ObjectCategory cat = null;
                            if (xmlNameAttr != null)
                            {
                                cat = new ObjectCategory(xmlIdAttr.Value, xmlNameAttr.Value);
                            }
                            else
                            {
                                cat = new ObjectCategory(xmlIdAttr.Value, "");
                            }
                            // The category is added before its Params are read, so a section with
                            // no usable Param still shows up as an empty category.
                            counter++;
                            Add(cat);

                            foreach (XmlNode xmlParam in xmlSection.ChildNodes)
                            {
                                if (xmlParam.NodeType == XmlNodeType.Element
                                    && string.Compare(xmlParam.Name, XmlTags.Param, true) == 0)
                                {
                                    // xmlIdAttr is reused here for the Param's ParamID; the
                                    // section Id has already been copied into cat.
                                    xmlIdAttr = XmlHelper.GetAttributeByName(xmlParam, XmlTags.ParamID);
                                    if (xmlIdAttr != null)
                                    {
                                        xmlNameAttr = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Name);
                                        XmlAttribute xmlValueAttr = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Value);
                                        XmlAttribute xmlInfoAttr = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Info);
                                        // A Param needs ParamID, Name and Value to become a
                                        // property; Info is optional and becomes an empty
                                        // description when absent.
                                        if (xmlNameAttr != null && xmlValueAttr != null)
                                        {
                                            string value = xmlValueAttr.Value;
                                            // If the Param has Enum children, the shown value is
                                            // the matching entry's text; e.g. Value="2" with an
                                            // Enum Name="High" Value="2" shows "High". A stored
                                            // value that matches no entry shows an empty string.
                                            EnumType type = EnumType.Create(xmlParam);
                                            if (type != null)
                                            {
                                                value = type.GetTextByValue(value);
                                            }
                                            ObjectProperty prop = null;
                                            if (xmlInfoAttr == null)
                                            {
                                                // Every property gets the same read-only flag and is
                                                // visible; its category string joins the counter and
                                                // the section name.
                                                prop = new ObjectProperty(xmlIdAttr.Value, xmlNameAttr.Value, value, type, "", counter.ToString() + " " + cat.Text, isReadOnly, true);
                                            }
                                            else
                                            {
                                                prop = new ObjectProperty(xmlIdAttr.Value, xmlNameAttr.Value, value, type, xmlInfoAttr.Value, counter.ToString() + " " + cat.Text, isReadOnly, true);
                                            }

                                            cat.Add(prop);

                                            // Only the first accepted Param in the whole document
                                            // becomes the default property.
                                            if (defaultProperty == null)
                                            {
                                                defaultProperty = prop;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                _unparsedXml = xmlString;
            }
        }
        public void Add(ObjectCategory Value)
        {
            List.Add(Value);
        }
        public ObjectCategory this[int index]
        {
            get
            {
                return List[index] as ObjectCategory;
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Writes each property's current value into its Param element, then serialises only the
        /// sections that produced a category. Sections skipped during loading, for example those
        /// with no Id, are left out. Returns the given text unchanged if loading failed, and null
        /// on any other error.
        /// </summary>
        public string GetXml()
        {
            if (_unparsedXml != null)
                return _unparsedXml;
            try
            {
                XmlNode xmlRoot = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Root);
                if (xmlRoot == null)
                {
                    return null;
                }
                string xmlParams = "";
                // Output order follows the category list, which matches the order the sections
                // were loaded in.
                for (int iCat = 0; iCat < Count; iCat++)
                {
                    ObjectCategory cat = this[iCat];
                    foreach (XmlNode xmlSection in xmlRoot.ChildNodes)
                    {
                        if (xmlSection.NodeType == XmlNodeType.Element
                            && string.Compare(xmlSection.Name, _sectionTag, true) == 0)
                        {
                            XmlAttribute xmlIdAttr = XmlHelper.GetAttributeByName(xmlSection, XmlTags.Id);
                            if (xmlIdAttr != null)
                            {
                                // Section Ids are compared here with exact, case-sensitive
                                // equality, while tags and ParamIDs are compared ignoring case.
                                if (cat.Id == null || cat.Id != xmlIdAttr.Value)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (cat.Id != null)
                                {
                                    continue;
                                }
                            }
                            // For each property, the first Param with the same ParamID, ignoring
                            // case, receives the current value; Params without a property keep the
                            // Value they were loaded with.
                            for (int iProp = 0; iProp < cat.Count; iProp++)
                            {
                                ObjectProperty prop = cat[iProp];
                                foreach (XmlNode xmlParam in xmlSection.ChildNodes)
                                {
                                    if (xmlParam.NodeType == XmlNodeType.Element
                                        && string.Compare(xmlParam.Name, XmlTags.Param, true) == 0)
                                    {
                                        xmlIdAttr = XmlHelper.GetAttributeByName(xmlParam, XmlTags.ParamID);
                                        if (xmlIdAttr != null && string.Compare(xmlIdAttr.Value, prop.Id, true) == 0)
                                        {
                                            if (prop.Type != null)
                                            {
                                                // Enum text is turned back into its stored value,
                                                // e.g. "High" becomes "2"; text that matches no
                                                // entry is written as an empty string.
                                                XmlHelper.AppendAttribute(xmlDoc, xmlParam, XmlTags.Value, prop.Type.GetValueByName(prop.Value as string));
                                            }
                                            else
                                            {
                                                XmlHelper.AppendAttribute(xmlDoc, xmlParam, XmlTags.Value, prop.Value as string);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }

                            // Copying into a fresh document serialises just this section; CopyNode
                            // carries attributes and element children only, so text and comments
                            // inside the section are dropped, and sections are joined with no
                            // separator.
                            XmlDocument xmlCatDoc = new XmlDocument();
                            XmlNode catNode = xmlCatDoc.AppendChild(xmlCatDoc.CreateElement(_sectionTag));
                            XmlHelper.CopyNode(xmlCatDoc, catNode, xmlSection);
                            xmlParams += xmlCatDoc.InnerXml;
                            // Stops at the first matching section, so each category emits at most
                            // one section.
                            break;
                        }
                    }
                }
                return xmlParams;
            }
            catch
            {
            }
            return null;
        }

        public AttributeCollection GetAttributes()
        {
            // Passing true for noCustomTypeDesc makes TypeDescriptor use default reflection
            // instead of calling back into this ICustomTypeDescriptor, which would recurse; the
            // other delegating members below use the same pattern.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Builds a fresh descriptor for the first loaded property each time, or returns null when
        /// nothing was loaded.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            if (defaultProperty == null)
            {
                return null;
            }

            return new ObjectPropertyDescriptor(this.defaultProperty, null);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Builds one descriptor per property across all categories, category by category and then
        /// property by property, passing the filter attributes through unchanged.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            for (int iCat = 0; iCat < Count; iCat++)
            {
                ObjectCategory cat = this[iCat];
                for (int iProp = 0; iProp < cat.Count; iProp++)
                {
                    ObjectProperty prop = cat[iProp];
                    properties.Add(new ObjectPropertyDescriptor(prop, attributes));
                }
            }

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Every descriptor reports this collection as the owning component.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
