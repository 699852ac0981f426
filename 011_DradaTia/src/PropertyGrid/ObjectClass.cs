/*
 * Turns an XML fragment of parameter sections into categories of properties and exposes them to a
 * property grid, then writes edited values back out. The constructor parses each section whose tag
 * matches sectionTag and has an Id into an ObjectCategory, and each complete Param into an
 * ObjectProperty. ICustomTypeDescriptor hands the grid one descriptor per property, flattened
 * across categories, and routes every other query to the default TypeDescriptor. GetXml reuses the
 * XmlDocument kept from construction: it stamps each property's current value onto its Param and
 * reserializes the matching sections. The document is shared state between the two steps, so
 * GetXml must run on the same instance that parsed the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace DradaTia.PropertyGrid
{
    class ObjectClass : CollectionBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// Holds the parsed tree for the object's lifetime; GetXml overwrites attributes in it in
        /// place.
        /// </summary>
        XmlDocument xmlDoc;
        /// <summary>
        /// The first property parsed in document order; it stays null when no Param qualified.
        /// </summary>
        ObjectProperty defaultProperty;
        /// <summary>
        /// Tag of the sections to read and emit, compared ignoring case.
        /// </summary>
        string _sectionTag;
        /// <summary>
        /// Set only when construction threw; GetXml then echoes it back.
        /// </summary>
        string _unparsedXml;

        /// <summary>
        /// xmlString may hold several sibling sections, so it is wrapped in one Root element. A
        /// parse error is swallowed and leaves whatever categories were built before it, and
        /// GetXml then returns xmlString unchanged.
        /// </summary>
        public ObjectClass(string xmlString, string sectionTag, bool isReadOnly)
        {
            _sectionTag = sectionTag;
            xmlDoc = new XmlDocument();
            defaultProperty = null;
            // Counts categories as they are added and supplies a 1-based prefix for each
            // property's category text; the second section, named Video, gives "2 Video".
            int categoryNo = 0;
            try
            {
                xmlDoc.LoadXml("<Root>" + xmlString + "</Root>");
                foreach (XmlNode section in XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, "Root").ChildNodes)
                {
                    if (section.NodeType == XmlNodeType.Element && String.Compare(section.Name, _sectionTag, true) == 0)
                    {
                        // A section without an Id attribute is skipped entirely and creates no
                        // category.
                        XmlAttribute id = XmlHelper.GetAttributeByName(section, "Id");
                        if (id != null)
                        {
                            XmlAttribute name = XmlHelper.GetAttributeByName(section, "Name");
                            ObjectCategory category = null;
                            if (name != null)
                            {
                                category = new ObjectCategory(id.Value, name.Value);
                            }
                            else
                            {
                                // A missing Name leaves the category text empty, so its properties
                                // get a category string such as "3 ".
                                category = new ObjectCategory(id.Value, "");
                            }
                            this.Add(category);
                            categoryNo++;
                            foreach (XmlNode item in section.ChildNodes)
                            {

                                // A Param becomes a property only if it has ParamID, Name and
                                // Value; Info is optional and otherwise becomes an empty
                                // description.
                                if (item.NodeType == XmlNodeType.Element && String.Compare(item.Name, "Param", true) == 0)
                                {
                                    XmlAttribute paramID = XmlHelper.GetAttributeByName(item, "ParamID");
                                    if (paramID != null)
                                    {
                                        XmlAttribute paramName = XmlHelper.GetAttributeByName(item, "Name");
                                        XmlAttribute paramValue = XmlHelper.GetAttributeByName(item, "Value");
                                        XmlAttribute paramInfo = XmlHelper.GetAttributeByName(item, "Info");
                                        if (paramName != null && paramValue != null)
                                        {
                                            string value = paramValue.Value;


                                            // Enum choices are read from the Param's own children;
                                            // for Value="1" with an Enum child Name="High"
                                            // Value="1", the property shows "High", and a value
                                            // with no matching Enum shows as an empty string.
                                            EnumType eType = EnumType.Create(item);
                                            if (eType != null)
                                            {
                                                value = eType.GetTextByValue(value);
                                            }
                                            ObjectProperty prop = null;


                                            if (paramInfo == null)
                                            {
                                                // Every property is created visible, and its
                                                // read-only flag comes from the constructor
                                                // argument.
                                                prop = new ObjectProperty(paramID.Value, paramName.Value, value, eType, "", categoryNo.ToString() + " " + category.Text, isReadOnly, true);
                                            }
                                            else
                                            {
                                                prop = new ObjectProperty(paramID.Value, paramName.Value, value, eType, paramInfo.Value, categoryNo.ToString() + " " + category.Text, isReadOnly, true);
                                            }
                                            category.Add(prop);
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
                // An exception at any point leaves the categories built so far, and GetXml then
                // ignores them.
                _unparsedXml = xmlString;
            }
        }

        public void Add(ObjectCategory Value)
        {
            List.Add(Value);
        }

        public ObjectCategory this[int index]
        {
            get { return (List[index] as ObjectCategory); }
            set { List[index] = value; }
        }

        /// <summary>
        /// Writes current values back into the held document and returns the sections concatenated
        /// with no separator. Returns the given text unchanged when parsing failed, and null when
        /// Root is absent or anything throws.
        /// </summary>
        public string GetXml()
        {
            if (_unparsedXml != null)
                return _unparsedXml;
            try
            {
                XmlNode xmlRoot = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, "Root");
                if (xmlRoot == null)
                    return null;

                string retVal = "";
                // Categories are visited in the order they were added, and each emits at most one
                // section, so the output follows category order rather than document order.
                for (int j = 0; j < Count; j++)
                {
                    ObjectCategory category = this[j];
                    foreach (XmlNode section in xmlRoot.ChildNodes)
                    {
                        if (section.NodeType == XmlNodeType.Element && String.Compare(section.Name, _sectionTag, true) == 0)
                        {
                            XmlAttribute id = XmlHelper.GetAttributeByName(section, "Id");
                            // Section Ids are compared here case-sensitively, unlike the tag and
                            // ParamID comparisons.
                            if (id != null && category.Id != id.Value)
                                continue;
                            // A section lacking Id is used only for a category whose Id is null;
                            // categories built by the constructor always have an Id.
                            if (id != null || category.Id == null)
                            {
                                for (int i = 0; i < category.Count; i++)
                                {
                                    // Each property updates only the first Param with a matching
                                    // ParamID, compared ignoring case; a property with no matching
                                    // Param changes nothing.
                                    ObjectProperty prop = category[i];
                                    foreach (XmlNode item in section.ChildNodes)
                                    {
                                        if (item.NodeType == XmlNodeType.Element && String.Compare(item.Name, "Param", true) == 0)
                                        {
                                            id = XmlHelper.GetAttributeByName(item, "ParamID");
                                            if (id != null && String.Compare(id.Value, prop.Id, true) == 0)
                                            {
                                                if (prop.Type == null)
                                                {
                                                    // A non-string value becomes null through the as
                                                    // cast before it is written.
                                                    XmlHelper.AppendAttribute(xmlDoc, item, "Value", prop.Value as string);
                                                    break;
                                                }
                                                // An enum property holds its display name, so it is
                                                // mapped back to the stored value; "High" writes
                                                // "1", and a name not in the list writes an empty
                                                // string.
                                                XmlHelper.AppendAttribute(xmlDoc, item, "Value", prop.Type.GetValueByName(prop.Value as string));
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The section is copied into the root element of a fresh document.
                                // CopyNode carries only attributes and element children, so any
                                // text or comment nodes inside the section are dropped from the
                                // output.
                                XmlDocument dstDoc = new XmlDocument();
                                var dstNode = dstDoc.AppendChild(dstDoc.CreateElement(_sectionTag));

                                XmlHelper.CopyNode(dstDoc, dstNode, section);

                                retVal += dstDoc.InnerXml;
                                // Stops at the first matching section, so a repeated section Id
                                // contributes only its first occurrence.
                                break;
                            }
                        }
                    }
                }
                return retVal;
            }
            catch
            {

            }
            return null;
        }

        public AttributeCollection GetAttributes()
        {
            // Each pass-through calls TypeDescriptor with noCustomTypeDesc set to true, so the
            // default reflection data is used instead of calling back into this descriptor.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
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

        public PropertyDescriptor GetDefaultProperty()
        {
            if (defaultProperty == null)
            {
                return null;
            }
            // Passing null attributes makes the default property descriptor carry no filter
            // attributes.
            return new ObjectPropertyDescriptor(defaultProperty, null);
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

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Categories are flattened in order; the grouping shown for each property comes from
            // the Category string on its ObjectProperty.
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();

            for (int i = 0; i < this.Count; i++)
            {
                ObjectCategory category = this[i];

                for (int j = 0; j < category.Count; j++)
                {
                    ObjectProperty prop = category[j];
                    properties.Add(new ObjectPropertyDescriptor(prop, attributes));
                }
            }   

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // All descriptors come from this one object, so it owns every property they describe.
            return this;
        }
    }
}
