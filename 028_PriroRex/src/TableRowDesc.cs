/*
 * Holds a name, a primary key and a display number for one table row, where ToString yields the
 * name alone and DisplayMember yields the number, a space and the name.
 */
using System;

namespace PriroRex
{
    // TableRowDesc - row desc table
	public class TableRowDesc
	{
		/// <summary>
		/// Stays 10 when the two-argument constructor is used.
		/// </summary>
		private int _number				= 10;
        private String _name            = string.Empty;
		private int _primaryKey			= -1;

        // CTOR
		public TableRowDesc(String name, int pk)
		{
            _primaryKey = pk;
            _name       = name;
		}

        // CTOR
        public TableRowDesc(String name, int pk, int number)
		{
            _primaryKey = pk;
            _name       = name;
			_number     = number;
		}

		public int Number
		{
			get { return _number; }
			set { _number = value; }
		}

		public String Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int PrimaryKey
		{
			get { return _primaryKey; }
            set { _primaryKey = value; }
		}

        public override string ToString()
        {
            return _name;
        }

		public string DisplayMember
		{
			get 
			{
				// For example, number 3 and name "Alpha" give "3 Alpha".
				return _number.ToString() +" "+ _name;
			}
		}
	}
}
