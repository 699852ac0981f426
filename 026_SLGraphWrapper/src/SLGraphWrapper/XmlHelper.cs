/*
 * Shared XML helpers for request and configuration handling. Attribute and element names are
 * matched case-insensitively through GetAttributeByName and GetFirtsElementByName, while
 * GetChildsXml matches exactly. Copying, comparison and child collection work on element nodes
 * only and skip text. Numbers are read and written with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SLGraphWrapper
{
    class XmlHelper
    {
        /// <summary>
        /// Overwrites an existing attribute whose name matches case-insensitively.
        /// </summary>
        public static void AppendAttribute(XmlNode node, string name, string value)
        {
            // Reusing an existing attribute keeps its original casing: appending "id" to a node
            // with "Id" changes the value of "Id".
            XmlAttribute attr = GetAttributeByName(node, name);
            if (attr == null)
                attr = (XmlAttribute)node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));
            attr.Value = value;
        }

        public static XmlAttribute GetAttributeByName(XmlNode node, string name)
        {
            // The node must be an element; XmlNode.Attributes is null for most other node types.
            foreach (XmlAttribute attr in node.Attributes)
            {
                if (string.Compare(attr.Name, name, true) == 0)
                    return attr;
            }
            return null;
        }

        public static XmlNode GetFirtsElementByName(string name, XmlNodeList nodeList)
        {
            // Searches only the given list, not descendants.
            foreach (XmlNode node in nodeList)
            {
                if ((node.NodeType == XmlNodeType.Element) && (string.Compare(node.Name, name, true) == 0))
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Copies the attributes and child elements of srcNode into dstNode; text is not copied.
        /// </summary>
        public static void CopyNode(XmlDocument xmlDoc, XmlNode dstNode, XmlNode srcNode)
        {
            if ((srcNode.NodeType != XmlNodeType.Element) || (dstNode.NodeType != XmlNodeType.Element))
                return;
            // Attributes overwrite same-named ones already on dstNode; child elements are
            // appended, never merged.
            foreach (XmlAttribute attr in srcNode.Attributes)
                AppendAttribute(dstNode, attr.Name, attr.Value);
            foreach (XmlNode child in srcNode.ChildNodes)
                AppendNode(xmlDoc, dstNode, child);
        }

        /// <summary>
        /// Appends a copy of the element srcNode (attributes and child elements) under dstParentNode.
        /// </summary>
        public static void AppendNode(XmlDocument xmlDoc, XmlNode dstParentNode, XmlNode srcNode)
        {
            if (srcNode.NodeType != XmlNodeType.Element)
                return;
            XmlNode newNode = dstParentNode.AppendChild(xmlDoc.CreateElement(srcNode.Name));
            CopyNode(xmlDoc, newNode, srcNode);
        }

        /// <summary>
        /// Order-insensitive comparison of element trees, names and values ignoring case. An
        /// attribute named in ignoreAttrs as { element, attribute } is left out on both sides.
        /// </summary>
        public static bool CompareXml(XmlNodeList nodeList1, XmlNodeList nodeList2, string[][] ignoreAttrs)
        {
            List<XmlNode> matched = new List<XmlNode>();
            // Greedy matching: each element of nodeList1 takes the first unmatched element of
            // nodeList2 with the same name and attributes, and if their children differ the result
            // is false without trying another candidate. Example: <A x="1"/><B/> against <b/><a
            // X="1"/> is true.
            foreach (XmlNode node1 in nodeList1)
            {
                if (node1.NodeType != XmlNodeType.Element)
                    continue;
                XmlNode found = null;
                foreach (XmlNode node2 in nodeList2)
                {
                    if ((node2.NodeType == XmlNodeType.Element) && !matched.Contains(node2) &&
                        (string.Compare(node1.Name, node2.Name, true) == 0) && CompareAttributes(node1, node2, ignoreAttrs))
                    {
                        found = node2;
                        break;
                    }
                }
                if ((found == null) || !CompareXml(node1.ChildNodes, found.ChildNodes, ignoreAttrs))
                    return false;
                matched.Add(found);
            }
            // Any element of nodeList2 left unmatched is an extra one, so the lists differ.
            foreach (XmlNode node2 in nodeList2)
            {
                if ((node2.NodeType == XmlNodeType.Element) && !matched.Contains(node2))
                    return false;
            }
            return true;
        }

        static bool IsIgnored(XmlNode node, XmlAttribute attr, string[][] ignoreAttrs)
        {
            // ignoreAttrs must not be null; an empty array ignores nothing.
            foreach (string[] pair in ignoreAttrs)
            {
                if ((string.Compare(pair[0], node.Name, true) == 0) && (string.Compare(pair[1], attr.Name, true) == 0))
                    return true;
            }
            return false;
        }

        static bool CompareAttributes(XmlNode node1, XmlNode node2, string[][] ignoreAttrs)
        {
            int count1 = 0, count2 = 0;
            foreach (XmlAttribute attr1 in node1.Attributes)
            {
                if (IsIgnored(node1, attr1, ignoreAttrs))
                    continue;
                count1++;
                // Both the lookup and the value compare ignore case.
                XmlAttribute attr2 = GetAttributeByName(node2, attr1.Name);
                if ((attr2 == null) || (string.Compare(attr1.Value, attr2.Value, true) != 0))
                    return false;
            }
            foreach (XmlAttribute attr2 in node2.Attributes)
            {
                if (!IsIgnored(node2, attr2, ignoreAttrs))
                    count2++;
            }
            // Equal counts show node2 has no extra attributes: { a=1 } against { a=1, b=2 } counts
            // 1 against 2 and fails.
            return count1 == count2;
        }

        /// <summary>
        /// The outer XML of the child elements named childName, joined; null when there is none.
        /// </summary>
        public static string GetChildsXml(XmlNode node, string childName)
        {
            string resXml = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                // Here the name compare is case-sensitive, and only direct children count.
                if ((child.NodeType == XmlNodeType.Element) && (string.Compare(child.Name, childName) == 0))
                    resXml = (resXml == null) ? child.OuterXml : resXml + child.OuterXml;
            }
            return resXml;
        }

        public static bool GetUintAttribute(XmlNode node, string name, out uint value)
        {
            // Zeroed first, so a missing or unparseable attribute leaves 0 and returns false.
            value = 0;
            XmlAttribute attr = GetAttributeByName(node, name);
            // NumberStyles.Integer allows surrounding white space and a sign, but "-1" fails for
            // uint.
            return (attr != null) && uint.TryParse(attr.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public static bool GetUlongAttribute(XmlNode node, string name, out ulong value)
        {
            value = 0;
            XmlAttribute attr = GetAttributeByName(node, name);
            // Same rules as GetUintAttribute, for 64-bit values.
            return (attr != null) && ulong.TryParse(attr.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Writes the error as the MessageCode and Details attributes the client reads.
        /// </summary>
        public static void AddErrorDescription(XmlNode xmlNode, int errorCode, string details)
        {
            // Existing MessageCode or Details attributes are overwritten.
            AppendAttribute(xmlNode, "MessageCode", errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AppendAttribute(xmlNode, "Details", details);
        }

        public static string WriteToString(XmlDocument xmlDoc)
        {
            StringWriter stringWriter = new StringWriter();
            // StringWriter reports UTF-16, so any XML declaration in the document is written as
            // utf-16.
            xmlDoc.Save(stringWriter);
            return stringWriter.ToString();
        }
    }
}
