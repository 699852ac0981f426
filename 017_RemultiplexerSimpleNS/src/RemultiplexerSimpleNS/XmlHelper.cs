/*
 * Static System.Xml helpers: attribute and element lookup by name, setting or adding an attribute,
 * deep copying of element trees between documents, and writing chosen children to strings. Name
 * lookups ignore case, except in GetChildsXml. Copies rebuild elements and attributes only; text,
 * CDATA and comment nodes are not carried over.
 */
using System;
using System.Xml;
using System.IO;

namespace RemultiplexerSimpleNS
{

    public class XmlHelper
    {
        /// <summary>
        /// Returns null when no child matches; otherwise each matching child is copied into its own
        /// document, and the results are joined by a newline, e.g. two Param children give two
        /// Param elements on separate lines. The name comparison here is case-sensitive.
        /// </summary>
        public static string GetChildsXml(XmlNode node, string childName)
        {
            string ret = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element
                    && string.Compare(child.Name, childName) == 0)
                {
                    XmlDocument childDoc = new XmlDocument();
                    XmlNode dstChild = childDoc.AppendChild(childDoc.CreateElement(child.Name));
                    CopyNode(childDoc, dstChild, child);
                    if (ret == null)
                    {
                        ret = childDoc.InnerXml;
                    }
                    else
                    {
                        ret = ret + "\n" + childDoc.InnerXml;
                    }
                }
            }
            return ret;
        }

        public static string WriteToString(XmlDocument xmlDoc)
        {
            StringWriter str = new StringWriter();
            xmlDoc.Save(str);
            return str.ToString();
        }
        /// <summary>
        /// Updates an existing attribute found while ignoring case, keeping its original spelling,
        /// or else adds a new one; e.g. with value="1" present, setting "Value" changes that
        /// attribute instead of adding a second one.
        /// </summary>
        public static void AppendAttribute(XmlDocument xmlDoc, XmlNode node, string name, string value)
        {
            XmlAttribute prevAttr = GetAttributeByName(node, name);
            if (prevAttr == null)
            {
                prevAttr = node.Attributes.Append(xmlDoc.CreateAttribute(name));
            }
            prevAttr.Value = value;
        }
        /// <summary>
        /// Attributes is null for nodes that are not elements, so callers pass element nodes only;
        /// returns the first match ignoring case, or null.
        /// </summary>
        public static XmlAttribute GetAttributeByName(XmlNode node, string name)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                if (string.Compare(attr.Name, name, true) == 0)
                {
                    return attr;
                }
            }
            return null;
        }
        public static XmlNode GetFirtsElementByName(XmlNodeList nodeList, string name)
        {
            foreach (XmlNode node in nodeList)
            {
                if (node.NodeType == XmlNodeType.Element
                    && string.Compare(node.Name, name, true) == 0)
                {
                    return node;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends a new element named like srcNode under dstParentNode and recurses into its
        /// element children, whereas CopyNode fills an existing destination element; recursion
        /// depth follows the source's nesting depth.
        /// </summary>
        public static void AppendNode(XmlDocument dstDoc, XmlNode dstParentNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element)
                return;
            XmlNode dstChild = dstParentNode.AppendChild(dstDoc.CreateElement(srcNode.Name));
            foreach (XmlAttribute attr in srcNode.Attributes)
            {
                AppendAttribute(dstDoc, dstChild, attr.Name, attr.Value);
            }
            foreach (XmlNode child in srcNode.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    AppendNode(dstDoc, dstChild, child);
                }
            }
        }
        public static void CopyNode(XmlDocument dstDoc, XmlNode dstNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element ||
                dstNode.NodeType != XmlNodeType.Element)
                return;

            foreach (XmlAttribute attr in srcNode.Attributes)
            {
                AppendAttribute(dstDoc, dstNode, attr.Name, attr.Value);
            }
            foreach (XmlNode child in srcNode.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    AppendNode(dstDoc, dstNode, child);
                }
            }
        }
        /// <summary>
        /// Returns false with value 0 when the attribute is missing, not a number, negative or
        /// above uint.MaxValue; e.g. "42" gives true and 42, while "-1" gives false and 0.
        /// </summary>
        public static bool GetUintAttribute(XmlNode node, string name, out uint value)
        {
            value = 0;
            try
            {
                XmlAttribute attr = GetAttributeByName(node, name);
                value = Convert.ToUInt32(attr.Value);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
