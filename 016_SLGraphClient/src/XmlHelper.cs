/*
 * Helpers for finding, building, copying and comparing System.Xml nodes; most name lookups ignore
 * case, but GetChildsXml is case-sensitive. The finders return the first match or null. The
 * setters overwrite an attribute that already exists under any casing. The copy routines carry
 * only attributes and nested elements. The typed readers and the error parser catch any exception
 * and report failure through a bool or default outputs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace SLGraphClient
{
    class XmlHelper
    {
		/// <summary>
		/// Comparison ignores order. Each element in the first list must pair with a same-named
		/// element with equal attributes, and the children of that pair are then compared
		/// recursively. Text and other non-element nodes are ignored. If the first
		/// name-and-attribute match has different children, the result is false at once and no
		/// other candidate is tried.
		/// </summary>
		public static bool CompareXml(XmlNodeList nodeList1, XmlNodeList nodeList2) {
			List<XmlNode> list = new List<XmlNode>( );

			foreach ( XmlNode node1 in nodeList1 ) {
				if ( node1.NodeType == XmlNodeType.Element ) {
					bool bNoXmlNode = true;

					foreach ( XmlNode node2 in nodeList2 ) {
						if ( node2.NodeType == XmlNodeType.Element ) {
							if ( ( string.Compare( node1.Name, node2.Name, true ) == 0 ) &&
								 ( CompareAttributes( node1, node2 ) ) ) {
								if ( !CompareXml( node1.ChildNodes, node2.ChildNodes ) ) {
									return false;
								}
								bNoXmlNode = false;
								list.Add( node2 );
								break;
							}
						}
					}
					if ( bNoXmlNode ) {
						return false;
					}
				}
			}

			// This pass rejects extra elements: lists {a} and {a, b} fail here because b was never
			// paired.
			foreach ( XmlNode node2 in nodeList2 ) {
				if ( node2.NodeType == XmlNodeType.Element ) {
					if ( !list.Contains( node2 ) ) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Uses the same pairing as CompareXml, but values are also compared ignoring case, so
		/// x="ON" equals X="on".
		/// </summary>
		public static bool CompareAttributes( XmlNode node1, XmlNode node2 ) {
			List<XmlAttribute> list = new List<XmlAttribute>( );

			foreach ( XmlAttribute attr1 in node1.Attributes ) {
				bool bNoAttribute = true;

				foreach ( XmlAttribute attr2 in node2.Attributes ) {
					if ( string.Compare( attr1.Name, attr2.Name, true ) == 0 ) {
						if ( string.Compare( attr1.Value, attr2.Value, true ) != 0 ) {
							return false;
						}
						bNoAttribute = false;
						list.Add( attr2 );
						break;
					}
				}
				if ( bNoAttribute ) {
					return false;
				}
			}

			foreach ( XmlAttribute attr2 in node2.Attributes ) {
				if ( !list.Contains( attr2 ) ) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns null when no child matches and joins several matches with a newline. The copies
		/// lose any text content.
		/// </summary>
		public static string GetChildsXml( XmlNode node, string childName ) {
			string resXml = null;

			foreach ( XmlNode child in node.ChildNodes ) {
				if ( ( child.NodeType == XmlNodeType.Element ) && ( string.Compare( child.Name, childName ) == 0 ) ) {
					XmlDocument doc = new XmlDocument( );
					CopyNode( doc.AppendChild( doc.CreateElement( child.Name ) ), child );

					if ( resXml == null )
						resXml = doc.InnerXml;
					else
						resXml = resXml + "\n" + doc.InnerXml;
				}
			}

			return resXml;
		}

		public static string WriteToString( XmlDocument xmlDoc ) {
			StringWriter stringWriter = new StringWriter( );
			xmlDoc.Save( stringWriter );
			return stringWriter.ToString( );
		}

		/// <summary>
		/// Finds an existing attribute by case-insensitive name, so setting "id" on a node holding
		/// "ID" changes the value but keeps the spelling "ID".
		/// </summary>
		public static void AppendAttribute( XmlNode node, string name, string value ) {
			XmlAttribute attr = XmlHelper.GetAttributeByName( node, name );
			if ( attr == null ) {
				attr = (XmlAttribute) node.Attributes.Append( node.OwnerDocument.CreateAttribute( name ) );
			}
			attr.Value = value;
		}

		public static XmlAttribute GetAttributeByName( XmlNode node, string name ) {
			foreach ( XmlAttribute attr in node.Attributes ) {
				if ( string.Compare( attr.Name, name, true ) == 0 ) {
					return attr;
				}
			}
			return null;
		}

		public static XmlNode GetFirtsElementByName( XmlNodeList nodeList, string name ) {
			foreach ( XmlNode node in nodeList ) {
				if ( ( node.NodeType == XmlNodeType.Element ) && ( string.Compare( node.Name, name, true ) == 0 ) ) {
					return node;
				}
			}

			return null;
		}

		/// <summary>
		/// Both the element name and the attribute value match ignoring case; elements lacking the
		/// attribute are skipped.
		/// </summary>
		public static XmlNode GetFirtsElementByAttribute( XmlNodeList nodeList, string name, string attrName, string attrValue ) {
			foreach ( XmlNode node in nodeList ) {
				if ( ( node.NodeType == XmlNodeType.Element ) && ( string.Compare( node.Name, name, true ) == 0 ) ) {
					XmlAttribute attr = XmlHelper.GetAttributeByName( node, attrName );
					if ( ( attr != null ) && ( string.Compare( attr.Value, attrValue, true ) == 0 ) ) {
						return node;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Builds a new child under dstParentNode, whereas CopyNode fills an existing node. Both
		/// recurse into element children only.
		/// </summary>
		public static void AppendNode( XmlNode dstParentNode, XmlNode srcNode ) {
			if ( srcNode.NodeType != XmlNodeType.Element )
				return;

			XmlNode newNode = dstParentNode.AppendChild( dstParentNode.OwnerDocument.CreateElement( srcNode.Name ) );

			foreach ( XmlAttribute attr in srcNode.Attributes ) {
				XmlHelper.AppendAttribute( newNode, attr.Name, attr.Value );
			}

			foreach ( XmlNode srcChildNode in srcNode.ChildNodes ) {
				if ( srcChildNode.NodeType == XmlNodeType.Element ) {
					XmlHelper.AppendNode( newNode, srcChildNode );
				}
			}
		}

		public static void CopyNode( XmlNode dstNode, XmlNode srcNode ) {
			if ( ( srcNode.NodeType != XmlNodeType.Element ) || ( dstNode.NodeType != XmlNodeType.Element ) )
				return;

			foreach ( XmlAttribute attr in srcNode.Attributes ) {
				XmlHelper.AppendAttribute( dstNode, attr.Name, attr.Value );
			}

			foreach ( XmlNode srcChildNode in srcNode.ChildNodes ) {
				if ( srcChildNode.NodeType == XmlNodeType.Element ) {
					XmlHelper.AppendNode( dstNode, srcChildNode );
				}
			}
		}

		/// <summary>
		/// A missing attribute fails on the null reference, and text such as "abc" or "-1" fails in
		/// the conversion. Both cases return false with value 0, while "42" gives true and 42.
		/// </summary>
		public static bool GetUIntAttribute( XmlNode node, string name, out uint value ) {
			value = 0;
			try {
				XmlAttribute attribute = GetAttributeByName( node, name );
				value = Convert.ToUInt32( attribute.Value );
				return true;
			}
			catch { }

			return false;
		}

		public static bool GetULongAttribute( XmlNode node, string name, out ulong value ) {
			value = 0;
			try {
				XmlAttribute attribute = GetAttributeByName( node, name );
				value = Convert.ToUInt64( attribute.Value );
				return true;
			}
			catch { }

			return false;
		}

		public static bool GetIntAttribute( XmlNode node, string name, out int value ) {
			value = 0;
			try {
				XmlAttribute attribute = GetAttributeByName( node, name );
				value = Convert.ToInt32( attribute.Value );
				return true;
			}
			catch { }

			return false;
		}

		public static void AddErrorDescription( XmlNode xmlNode, uint errorCode, string details ) {
			AppendAttribute( xmlNode, XmlTags.MessageCode, errorCode.ToString( ) );
			AppendAttribute( xmlNode, XmlTags.Details, details );
		}

		/// <summary>
		/// The outputs stay 0 and null when the text isn't XML or has no result element. A missing
		/// details attribute throws after errorCode is set, leaving the code but null details.
		/// </summary>
		public static void GetErrorDescription( string result, out int errorCode, out string details ) {
			errorCode = 0;
			details = null;

			try {
				XmlDocument doc = new XmlDocument( );
				doc.LoadXml( result );

				// get root result node
				XmlNode resultNode = GetFirtsElementByName( doc.ChildNodes, XmlTags.Result );
				if ( resultNode == null )
					return;

				XmlHelper.GetIntAttribute( resultNode, XmlTags.MessageCode, out errorCode );
				details = GetAttributeByName( resultNode, XmlTags.Details ).Value;
			}
			catch { }
		}
	}
}
