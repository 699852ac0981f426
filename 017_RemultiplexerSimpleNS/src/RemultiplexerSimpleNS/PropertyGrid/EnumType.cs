/*
 * Loads a list of text/value pairs from the Enum child elements of an XML node, converts between
 * the two in either direction, and writes the pairs back out. EnumType.Create builds one EnumValue
 * per Enum child. ObjectClass calls GetTextByValue while loading, so the grid shows the text, and
 * GetValueByName while saving, to restore the stored value. All name and value matching ignores
 * case and gives an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RemultiplexerSimpleNS.PropertyGrid
{
    class EnumValue
    {
        private string name;
        private string value;

        /// <summary>
        /// Expects an element with Name and Value attributes; if either is missing,
        /// GetAttributeByName returns null and reading its Value throws a NullReferenceException.
        /// </summary>
        public EnumValue(XmlNode xmlEnum)
        {
            name = XmlHelper.GetAttributeByName(xmlEnum, XmlTags.Name).Value;
            value = XmlHelper.GetAttributeByName(xmlEnum, XmlTags.Value).Value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        internal void Save(XmlDocument xmlDoc, XmlNode xmlEnum)
        {
            XmlHelper.AppendAttribute(xmlDoc, xmlEnum, XmlTags.Name, name);
            XmlHelper.AppendAttribute(xmlDoc, xmlEnum, XmlTags.Value, value);
        }
    }

    class EnumType
    {
        private string name;
        private List<EnumValue> values;

        private EnumType()
        {
            name = "";
            values = new List<EnumValue>();
        }

        /// <summary>
        /// Returns null rather than an empty type when the node has no Enum children, so callers
        /// treat a null Type as a plain free-text parameter; other child elements and text nodes
        /// are ignored.
        /// </summary>
        public static EnumType Create(XmlNode xmlType)
        {
            EnumType type = new EnumType();
            foreach (XmlNode xmlValue in xmlType.ChildNodes)
            {
                if (xmlValue.NodeType == XmlNodeType.Element
                    && string.Compare(xmlValue.Name, XmlTags.Enum, true) == 0)
                {
                    type.values.Add(new EnumValue(xmlValue));
                }
            }
            if (type.values.Count < 1)
            {
                return null;
            }
            return type;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public void Save(XmlDocument xmlDoc, XmlElement xmlType)
        {
            foreach (EnumValue value in values)
            {
                XmlNode xmlValue = xmlType.AppendChild(xmlDoc.CreateElement(XmlTags.Enum));
                value.Save(xmlDoc, xmlValue);
            }
        }

        /// <summary>
        /// The first matching entry wins; e.g. with entries (High, 2) and (Low, 1), the name "high"
        /// gives "2".
        /// </summary>
        public string GetValueByName(string name)
        {
            foreach (EnumValue value in values)
            {
                if (string.Compare(value.Name, name, true) == 0)
                {
                    return value.Value;
                }
            }
            return "";
        }
        public string GetTextByValue(string value)
        {
            foreach (EnumValue val in values)
            {
                if (string.Compare(val.Value, value, true) == 0)
                {
                    return val.Name;
                }
            }
            return "";
        }

        public List<EnumValue> Values
        {
            get
            {
                return values;
            }
        }

        internal string[] GetTextArray()
        {
            List<string> strs = new List<string>();
            foreach (EnumValue val in values)
            {
                strs.Add(val.Name);
            }
            return strs.ToArray();
        }
    }
}
