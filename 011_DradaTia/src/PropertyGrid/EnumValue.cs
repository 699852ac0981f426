/*
 * Reads name/value choices for enumerated parameters from XML and maps between the two forms.
 * EnumValue takes one pair from an element's Name and Value attributes and can write them back.
 * EnumType collects a node's Enum child elements in document order and looks values up in either
 * direction, ignoring case and returning an empty string on a miss. Create returns null when a
 * node has no Enum children, and ObjectClass relies on that null to tell a plain parameter from an
 * enumerated one.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DradaTia.PropertyGrid
{
    class EnumValue
    {
        string name;
        string value;
        public EnumValue(XmlNode xmlEnum)
        {
            // GetAttributeByName returns null for an absent attribute, so an Enum element lacking
            // Name or Value makes this constructor throw.
            name = XmlHelper.GetAttributeByName(xmlEnum, "Name").Value;
            value = XmlHelper.GetAttributeByName(xmlEnum, "Value").Value;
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
            XmlHelper.AppendAttribute(xmlDoc, xmlEnum, "Name", name);
            XmlHelper.AppendAttribute(xmlDoc, xmlEnum, "Value", value);
        }
    }

    class EnumType
    {
        string name;
        List<EnumValue> values;

        private EnumType()
        {
            name = "";
            values = new List<EnumValue>();
        }
        public static EnumType Create(XmlNode xmlType)
        {
            EnumType type = new EnumType();

            foreach (XmlNode item in xmlType.ChildNodes)
            {
                // Only element children named Enum in any letter case are taken; text and comment
                // nodes are skipped.
                if (item.NodeType == XmlNodeType.Element && String.Compare(item.Name, "Enum", true) == 0)
                {
                    type.values.Add(new EnumValue(item));
                }
            }

            // A node with no Enum children yields null rather than an empty type.
            if (type.values.Count < 1)
                return null;

            return type;
        }

        public string Name
        {
            get { return name; }
        }

        public void Save(XmlDocument xmlDoc, XmlElement xmlType)
        {
            foreach (EnumValue item in values)
            {
                // Writes one Enum element per value, in list order, under the given type element.
                XmlNode xmlNode = xmlType.AppendChild(xmlDoc.CreateElement("Enum"));
                item.Save(xmlDoc, xmlNode);
            }
        }


        public string GetValueByName(string name)
        {
            foreach (EnumValue item in values)
            {
                // The first match wins when names repeat; for values Low=0 and High=1,
                // GetValueByName("high") returns "1".
                if (String.Compare(item.Name, name, true) == 0)
                    return item.Value;
            }

            // An unknown name maps to an empty string, not null.
            return "";
        }

        public string GetTextByValue(string value)
        {
            foreach (EnumValue item in values)
            {
                // Reverse lookup by value, also case-insensitive and first match;
                // GetTextByValue("1") returns "High" in the example above.
                if (String.Compare(item.Value, value, true) == 0)
                    return item.Name;
            }

            return "";
        }

        public List<EnumValue> Values
        {
            get { return values; }
        }
        /// <summary>
        /// Returns the display names in the same order as Values.
        /// </summary>
        internal string[] GetTextArray()
        {
            List<string> retVal = new List<string>();

            foreach (EnumValue item in values)
            {
                retVal.Add(item.Name);
            }

            return retVal.ToArray();
        }
    }
}
