/*
 * Holds a set of name/value pairs read from the "Enum" child elements of an XML node. It can write
 * those pairs back as "Enum" elements, translate between a pair's name and its value, and list all
 * the names.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace TelvaVo.PropertyGrid
{
	internal class EnumValue
	{
		public EnumValue ( XmlNode xmlEnum )
		{
			name  = XmlHelper.GetAttributeByName ( xmlEnum , "Name"  ).Value;
			value = XmlHelper.GetAttributeByName ( xmlEnum , "Value" ).Value; 
		}
		#region properties
		private string name = null;
		public string Name 
		{
			get 
			{
				return name;
			}
		}
		
		private string value = null;
		public string Value
		{
			get 
			{
				return value;
			}
		}
		#endregion

		internal void Save ( XmlDocument xmlDoc , XmlNode xmlEnum )
		{
			XmlHelper.AppendAttribute ( xmlDoc , xmlEnum , "Name"   , name  );
			XmlHelper.AppendAttribute ( xmlDoc , xmlEnum , "Value"  , value );
		}
	}
	
	internal class EnumType
	{
		#region private members
		private string name = "";
		private List<EnumValue> values;
		#endregion

		private EnumType ( ) 
		{
			name = "";
			values           = new List<EnumValue> ( );
		}


		/// <summary>
		/// Only element children whose name is "Enum", in any letter case, become values. The
		/// result is null when there are none, so callers must check for null.
		/// </summary>
		public static EnumType Create ( XmlNode xmlType ) 
		{
            EnumType p = new EnumType    ( );

			foreach ( XmlNode child in xmlType.ChildNodes )
				if  ( child.NodeType == XmlNodeType.Element && string.Compare ( child.Name , "Enum" , true ) == 0 )
					p.values.Add ( new EnumValue ( child ) );

			if  ( p.values.Count < 1 )
				return null;
			return p;
		}

		#region properties
		public string Name 
		{
			get 
			{
				return name;
			}
		}
		#endregion
		public void Save ( XmlDocument xmlDoc , XmlElement xmlType )
		{
			foreach ( EnumValue v in values )
			{
				XmlNode xmlEnum = xmlType.AppendChild ( xmlDoc.CreateElement ( "Enum" ) );
				v.Save ( xmlDoc , xmlEnum );
			}
		}

		/// <summary>
		/// The name is matched case-insensitively and the first match wins, so "red" finds a pair
		/// named "Red". An empty string means no pair matched.
		/// </summary>
		public string GetValueByName ( string name )
		{
			foreach ( EnumValue v in values )
				if ( string.Compare ( v.Name , name , true ) == 0 )
					return v.Value;
			return "";
		}

		/// <summary>
		/// Unlike GetValueByName, this match is case-sensitive, so "A" does not find a pair whose
		/// value is "a".
		/// </summary>
		public string GetTextByValue ( string value )
		{
			foreach ( EnumValue v in values )
				if ( string.Compare ( v.Value , value , false ) == 0 )
					return v.Name;
			return "";
		}
		
		public List<EnumValue> Values 
		{
			get 
			{
				return values;
			}
		}

		/// <summary>
		/// Names come out in the order the pairs were read from the XML.
		/// </summary>
		internal string[] GetTextArray ( )
		{
			List<string> p = new List<string> ( );
			foreach ( EnumValue v in values ) 
				p.Add ( v.Name );

			return  p.ToArray ( );
		}
	}
}
