/*
 * Static XML helpers shared by the property grid code: lookup of attributes and first elements
 * ignoring case, set-or-create of attributes, and deep copies of element trees into another
 * document. The copies carry only attributes and element children, and AppendNode and CopyNode
 * recurse through each other to reach any depth. Serializing through a fresh document per element
 * is how GetChildsXml and ObjectClass.GetXml turn one element into text. XmlTags gathers tag and
 * attribute names as constants.
 */
using System;
using System.Windows.Controls;
using System.Xml;

namespace DradaTia
{
    public class XmlHelper
    {
        /// <summary>
        /// Unlike the other lookups, the child name match is case-sensitive. Each match is copied
        /// into its own document, and the results are joined with "\n"; the method returns null
        /// when no child matches.
        /// </summary>
        public static string GetChildsXml(XmlNode node, string childName)
        {
            string xml = null;
            foreach (XmlNode item in node.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element && String.Compare(item.Name, childName) == 0)
                {
                    XmlDocument dstDoc = new XmlDocument();
                    var dstNode = dstDoc.AppendChild(dstDoc.CreateElement(item.Name));
                    CopyNode(dstDoc, dstNode, item);
                    if (xml == null)
                    {
                        xml = dstDoc.InnerXml;
                    }
                    else
                    {
                        xml += "\n" + dstDoc.InnerXml;
                    }
                }
            }

            return xml;
        }

        public static string WriteToString(XmlDocument xmlDoc)
        {
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            xmlDoc.Save(stringWriter);
            // Serializes the whole document, including any declaration it holds, into a string.
            return stringWriter.ToString();
        }

        /// <summary>
        /// Lookup ignores case, so an existing attribute named "value" keeps its spelling and takes
        /// the new value; an attribute is appended only when no match exists.
        /// </summary>
        public static void AppendAttribute(XmlDocument xmlDoc, XmlNode node, string name, string value)
        {
            var xmlAttr = XmlHelper.GetAttributeByName(node, name);
            if (xmlAttr == null)
            {
                xmlAttr = node.Attributes.Append(xmlDoc.CreateAttribute(name));
            }
            xmlAttr.Value = value;
        }

        public static XmlAttribute GetAttributeByName(XmlNode node, string name)
        {
            // node.Attributes is null for non-element nodes, so callers must pass an element.
            foreach (XmlAttribute item in node.Attributes)
            {
                if (String.Compare(item.Name, name, true) == 0)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Searches only the given list, not descendants, and returns the first element whose name
        /// matches ignoring case.
        /// </summary>
        public static XmlNode GetFirtsElementByName(XmlNodeList nodeList, string name)
        {
            foreach (XmlNode item in nodeList)
            {
                if (item.NodeType == XmlNodeType.Element && String.Compare(item.Name, name, true) == 0)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Creates a new element under dstParentNode, copies its attributes, and recurses into
        /// element children only; &lt;A x="1"&gt;hi&lt;B/&gt;&lt;/A&gt; is copied as &lt;A
        /// x="1"&gt;&lt;B /&gt;&lt;/A&gt;.
        /// </summary>
        public static void AppendNode(XmlDocument dstDoc, XmlNode dstParentNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element)
                return;

            XmlNode xmlNode = dstParentNode.AppendChild(dstDoc.CreateElement(srcNode.Name));

            foreach (XmlAttribute item in srcNode.Attributes)
            {
                AppendAttribute(dstDoc, xmlNode, item.Name, item.Value);
            }

            foreach (XmlNode item in srcNode.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    AppendNode(dstDoc, xmlNode, item);
                }
            }
        }

        /// <summary>
        /// Unlike AppendNode, this fills an existing dstNode instead of creating one; if either
        /// node is not an element, nothing is copied.
        /// </summary>
        public static void CopyNode(XmlDocument dstDoc, XmlNode dstNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element || dstNode.NodeType != XmlNodeType.Element)
                return;

            foreach (XmlAttribute item in srcNode.Attributes)
            {
                AppendAttribute(dstDoc, dstNode, item.Name, item.Value);
            }
            foreach (XmlNode item in srcNode.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    AppendNode(dstDoc, dstNode, item);
                }
            }
        }

        public static bool GetUintAttribute(XmlNode node, string name, out uint value)
        {
            // Every failure leaves value at 0 and returns false.
            value = 0;

            try
            {
                var xmlAttr = XmlHelper.GetAttributeByName(node, name);
                // A missing attribute, non-numeric text, a negative number or one above 4294967295
                // all throw here and end in the catch.
                value = Convert.ToUInt32(xmlAttr.Value);

                return true;
            }
            catch
            {

            }

            return false;
        }
    }

    /// <summary>
    /// Constants for tag and attribute names; the helpers above take names as arguments, and most
    /// of them compare names ignoring case.
    /// </summary>
    internal class XmlTags
    {
        public const string Audio = "Audio";
        public const string Encoder = "Encoder";
        public const string Enum = "Enum";
        public const string FilterName = "FilterName";
        public const string Graph = "Graph";
        public const string HD = "HD";
        public const string Id = "Id";
        public const string Info = "Info";
        public const string InputDevice = "InputDevice";
        public const string Name = "Name";
        public const string OutputDevice = "OutputDevice";
        public const string Param = "Param";
        public const string ParamID = "ParamID";
        public const string Preset = "Preset";
        public const string Root = "Root";
        public const string SD = "SD";
        public const string Settings = "Settings";
        public const string Statistics = "Statistics";
        public const string TitleEngine = "TitleEngine";
        public const string TypeDevice = "TypeDevice";
        public const string Type = "Type";
        public const string Value = "Value";
        public const string Video = "Video";
        public const string Splicer = "Splicer";
        public const string Provider = "Provider";
    }
}
