/*
 * A collection of ObjectProperty items, stored in the list from CollectionBase, with a fixed id
 * and display text.
 */
using System.Collections;

namespace TelvaVo.PropertyGrid
{
	internal class ObjectCategory : CollectionBase
	{
		public ObjectCategory ( string id , string text )
		{
			this.text = text ;
			this.id   = id   ;
		}
		#region public methods

		#region collection implementation
		public void Add ( ObjectProperty Value)
		{
			this.List.Add ( Value );
		}

		/// <summary>
		/// The id is compared case-insensitively, and only the first match is removed. Returning
		/// right away also stops the loop from going on over a list it has just changed.
		/// </summary>
		public void Remove(string name)
		{
			foreach(object o in List)
			{
				ObjectProperty item = o as ObjectProperty;
				if(item != null)
				{
					if(string.Compare(item.Id, name, true)==0)
					{
						List.Remove(item);
						return;
					}
				}
			}
		}
		#endregion

		#endregion

		#region properties
		string text = null;
		public string Text
		{
			get 
			{
				return text;
			}
		}
		string id = null;
		public string Id
		{
			get 
			{
				return id;
			}
		}
		#endregion

		#region indexers
		public ObjectProperty this [int index] 
		{
			get 
			{
				// Yields null when the stored item is not an ObjectProperty.
				return List[index] as ObjectProperty;
			}
			set 
			{
				List[index] = value;
			}
		}
		#endregion
	}
}
