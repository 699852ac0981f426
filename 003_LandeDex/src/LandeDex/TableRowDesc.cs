/*
 * Holds a row's primary key, name and number; ToString gives the name alone, while DisplayMember
 * joins number and name for list display.
 */
using System;

namespace LandeDex
{
    public class TableRowDesc
    {
        public int Number { get { return _number; } set { _number = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public int PrimaryKey { get { return _primaryKey; } set { _primaryKey = value; } }

        /// <summary>
        /// Stays 10 when the two-argument constructor is used.
        /// </summary>
        private int _number = 10;
        private string _name = String.Empty;
        private int _primaryKey = -1;

        public TableRowDesc(string name, int pk)
        {
            _primaryKey = pk;
            _name = name;
        }

        public TableRowDesc(string name, int pk, int number)
        {
            _primaryKey = pk;
            _name = name;
            _number = number;
        }

        public override string ToString()
        {
            return _name;
        }

        public string DisplayMember
        {
            get
            {
                // Number 7 and name "Home" give "7 Home".
                return _number + " " + _name;
            }
        }
    }
}
