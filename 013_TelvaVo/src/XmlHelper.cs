/*
 * Small XML DOM utilities used by the configuration parser. They cover attribute lookup and upsert
 * that ignore case, a recursive copy of element trees into another document, serialization to a
 * string, and typed attribute reads that report failure by returning false instead of throwing.
 * The copy helpers carry over only elements and their attributes, so text, comments and other node
 * kinds are left behind.
 */
using System;
using System.IO;
using System.Xml;

namespace TelvaVo
{
    public class XmlHelper
    {
        /// <summary>
        /// Returns each direct element child named exactly childName as its own XML fragment,
        /// joined with newlines, or null when none match. The name comparison is case-sensitive
        /// here, unlike the other lookups. Each child is rebuilt through CopyNode, so its text
        /// content is dropped.
        /// </summary>
        public static string GetChildsXml(XmlNode node, string childName)
        {
            string xml = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && string.Compare(child.Name, childName) == 0)
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNode childNode = doc.AppendChild(doc.CreateElement(child.Name));
                    CopyNode(doc, childNode, child);
                    if (xml == null) 
                        xml = doc.InnerXml;
                    else
                        xml = xml + "\n" + doc.InnerXml;
                }
            }
            return xml;
        }

        public static string WriteToString(XmlDocument xmlDoc)
        {
            var sw = new StringWriter();
            xmlDoc.Save(sw);
            return sw.ToString();
        }

        /// <summary>
        /// Updates an existing attribute found ignoring case, keeping its original spelling, or
        /// else appends a new one. The node must be an element, because non-element nodes have no
        /// Attributes collection.
        /// </summary>
        public static void AppendAttribute(XmlDocument xmlDoc, XmlNode node, string name, string value)
        {
            XmlAttribute attribute = GetAttributeByName(node, name);
            if (attribute == null)
            {
                attribute = node.Attributes.Append(xmlDoc.CreateAttribute(name));
            }
            attribute.Value = value;
        }

        /// <summary>
        /// Returns the first attribute whose qualified name matches ignoring case, or null.
        /// </summary>
        public static XmlAttribute GetAttributeByName(XmlNode node, string name)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (0 == string.Compare(attribute.Name, name, true))
                {
                    return attribute;
                }
            }
            return null;
        }

        public static XmlNode GetFirtsElementByName(XmlNodeList nodeList, string name)
        {
            foreach (XmlNode node in nodeList)
            {
                if (node.NodeType == XmlNodeType.Element && 0 == string.Compare(node.Name, name, true))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a new element under dstParentNode and copies attributes and element children
        /// recursively. Source attributes that differ only in case collapse into one attribute, and
        /// the last value wins.
        /// </summary>
        public static void AppendNode(XmlDocument dstDoc, XmlNode dstParentNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element)
                return;

            XmlNode node = dstParentNode.AppendChild(dstDoc.CreateElement(srcNode.Name));
            foreach (XmlAttribute attribute in srcNode.Attributes)
            {
                AppendAttribute(dstDoc, node, attribute.Name, attribute.Value);
            }
            foreach (XmlNode childNode in srcNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    AppendNode(dstDoc, node, childNode);
                }
            }
        }

        /// <summary>
        /// Like AppendNode, but fills an existing dstNode instead of creating one. Both nodes must
        /// be elements, or nothing happens.
        /// </summary>
        public static void CopyNode(XmlDocument dstDoc, XmlNode dstNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element || dstNode.NodeType != XmlNodeType.Element)
                return;

            foreach (XmlAttribute attribute in srcNode.Attributes)
            {
                AppendAttribute(dstDoc, dstNode, attribute.Name, attribute.Value);
            }
            foreach (XmlNode childNode in srcNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    AppendNode(dstDoc, dstNode, childNode);
                }
            }
        }
              
        
        /// <summary>
        /// A missing attribute makes attribute.Value throw, and text such as "abc" or "-1" fails
        /// conversion; either way the catch returns false with value 0. "42" gives true and 42.
        /// </summary>
        public static bool GetUintAttribute(XmlNode node, string name, out uint value)
        {
            value = 0;
            try
            {
                XmlAttribute attribute = GetAttributeByName(node, name);
                value = Convert.ToUInt32(attribute.Value);
                return true;
            }
            catch
            {
            }
            return false;
        }

        public static bool GetIntAttribute(XmlNode node, string name, out int value)
        {
            value = 0;
            try
            {
                XmlAttribute attribute = GetAttributeByName(node, name);
                value = Convert.ToInt32(attribute.Value);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// A missing attribute gives false and an empty string, not null.
        /// </summary>
        public static bool GetStringAttribute(XmlNode node, string name, out string value)
        {
            value = "";
            try
            {
                XmlAttribute attribute = GetAttributeByName(node, name);
                value = attribute.Value;
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
