/*
 * Holds one grid property: a fixed Id, a display name, an optional enum type, a description, a
 * category and flags, plus a Value the grid can change. ObjectClass builds these from Param
 * elements and reads Value back in GetXml with an "as string" cast, so a Value that is not a
 * string is written out as null.
 */
using System;
using System.ComponentModel;

namespace RemultiplexerSimpleNS.PropertyGrid
{
    class ObjectProperty
    {
        private string _id;
        private string _name;
        /// <summary>
        /// For enum-typed properties this holds the entry's display text, not the stored value;
        /// GetXml converts it back.
        /// </summary>
        private object value;
        private EnumType enumType;
        private string description;
        /// <summary>
        /// Already carries the position prefix that ObjectClass builds, such as "1 Video".
        /// </summary>
        private string category;
        private bool isReadOnly;
        private bool isVisible;

        public ObjectProperty(string id, string name, object value, EnumType enumType, string description, string category, bool bReadOnly, bool bVisible)
        {
            _id = id;
            _name = name;
            this.value = value;
            this.enumType = enumType;
            isReadOnly = bReadOnly;
            isVisible = bVisible;
            this.category = category;
            this.description = description;
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
        public EnumType Type
        {
            get
            {
                return enumType;
            }
        }

        public string Description
        {
            get { return description; }
        }

        public string Category
        {
            get { return category; }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
        }
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }
    }
}
