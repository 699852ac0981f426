/*
 * Holds one editable parameter: the id, name, description, category text, enum type and flags are
 * fixed at construction, and only Value can change afterwards. When Type is non-null, ObjectClass
 * stores the enum display name in Value and converts it back to the stored value on save;
 * otherwise Value holds the raw attribute text.
 */
namespace DradaTia.PropertyGrid
{
    class ObjectProperty
    {
        /// <summary>
        /// The ParamID, matched ignoring case by ObjectCategory.Remove and ObjectClass.GetXml.
        /// </summary>
        string _id;
        string _name;
        object value;
        /// <summary>
        /// Null for a free-text parameter.
        /// </summary>
        EnumType enumType;
        string description;
        string category;
        bool isReadOnly;
        bool isVisible;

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
            get {
                return _id;
            }
        }
        public string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// The only settable member; ObjectClass reads it as a string when writing XML.
        /// </summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }
        public EnumType Type
        {
            get { return enumType; }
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
            get { return isReadOnly; }
        }
        public bool IsVisible
        {
            get { return isVisible; }
        }
    }
}
