/*
 * Reads and writes XML attributes with case-insensitive name matching, and copies element trees
 * while keeping only elements and their attributes.
 */
using System;
using System.Xml;

namespace LordeVan
{
	public class XmlHelper
	{
		/// <summary>
		/// Overwrites an attribute whose name matches ignoring case, keeping that attribute's
		/// existing spelling; otherwise adds a new one.
		/// </summary>
		public static void AppendAttribute(XmlNode node, string name, string value)
		{
			XmlAttribute attribute = GetAttributeByName(node, name);
			if (attribute == null)
				attribute = node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));
			
			attribute.Value = value;
		}
		
		/// <summary>
		/// Returns the first attribute matching ignoring case, or null.
		/// </summary>
		public static XmlAttribute GetAttributeByName(XmlNode node, string name)
		{
			foreach (XmlAttribute attr in node.Attributes) {
				if (string.Compare(attr.Name, name, true) == 0) {
					return attr;
				}
			}
			return null;
		}

		/// <summary>
		/// Any failure, such as a missing attribute, non-numeric text or "-1", gives false with
		/// value 0.
		/// </summary>
		public static bool GetUIntAttribute(XmlNode node, string name, out uint value)
		{
			value = 0;
			try {
				XmlAttribute attr = GetAttributeByName(node, name);
				value =  Convert.ToUInt32(attr.Value);
				return true;
			} catch {}
			return false;
		}

		public static bool GetIntAttribute(XmlNode node, string name, out int value)
		{
			value = 0;
			try {
				XmlAttribute attr = GetAttributeByName(node, name);
				value =  Convert.ToInt32(attr.Value);
				return true;
			} catch {}
			return false;
		}

		/// <summary>
		/// Rebuilds the element under dstParentNode through its owner document and recurses into
		/// child elements. Text, comments and other non-element children are dropped.
		/// </summary>
		public static void AppendNode(XmlNode dstParentNode, XmlNode srcNode)
		{
			if (srcNode.NodeType != XmlNodeType.Element)
				return;
			
			XmlNode node = dstParentNode.AppendChild(dstParentNode.OwnerDocument.CreateElement(srcNode.Name));
			foreach (XmlAttribute attr in srcNode.Attributes) {
				AppendAttribute(node, attr.Name, attr.Value);
			}
			
			foreach (XmlNode sub in srcNode.ChildNodes) {
				if (sub.NodeType == XmlNodeType.Element) {
					AppendNode(node, sub);
				}
			}
		}
		
		/// <summary>
		/// Merges into an existing element: attributes are overwritten or added, and child elements
		/// are appended after any it already has.
		/// </summary>
		public static void CopyNode(XmlNode dstNode, XmlNode srcNode)
		{
			if (srcNode.NodeType != XmlNodeType.Element ||
			    dstNode.NodeType != XmlNodeType.Element)
				return;
			
			foreach (XmlAttribute attr in srcNode.Attributes) {
				AppendAttribute(dstNode, attr.Name, attr.Value);
			}
			
			foreach (XmlNode sub in srcNode.ChildNodes) {
				if (sub.NodeType == XmlNodeType.Element) {
					AppendNode(dstNode, sub);
				}
			}
		}
		
		/// <summary>
		/// Searches only the given list, not descendants.
		/// </summary>
		public static XmlNode GetFirtsElementByName(XmlNodeList nodeList, string name)
		{
			foreach (XmlNode node in nodeList) {
				if (node.NodeType == XmlNodeType.Element &&
				    string.Compare(node.Name, name, true) == 0) {
					return node;
				}
			}
			return null;
		}
	}
}
