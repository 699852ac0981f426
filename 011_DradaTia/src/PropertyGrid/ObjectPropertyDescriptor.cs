/*
 * Adapts one ObjectProperty to the PropertyDescriptor contract. A property grid reads the label,
 * category, help text, visibility and read-only flag straight from the property, and edits its
 * Value through GetValue and SetValue. The component argument is never consulted, because each
 * descriptor is bound to a single property.
 */
using System;
using System.ComponentModel;

namespace DradaTia.PropertyGrid
{
    /// <summary>
    /// Shows one ObjectProperty in the property grid: the param's Name as its label, its category
    /// and Info text, a dropdown of the display names for list params, and its Value as a string.
    /// </summary>
    class ObjectPropertyDescriptor : PropertyDescriptor
    {
        ObjectProperty property;

        /// <summary>
        /// The property's Id becomes the descriptor's Name, while DisplayName supplies the label
        /// that is shown.
        /// </summary>
        public ObjectPropertyDescriptor(ObjectProperty property, Attribute[] attributes)
            : base(property.Id, attributes)
        {
            this.property = property;
        }

        public override string DisplayName
        {
            get { return property.Name; }
        }
        public override string Category
        {
            get { return property.Category; }
        }
        public override string Description
        {
            get { return property.Description; }
        }
        public override bool IsBrowsable
        {
            get { return property.IsVisible; }
        }
        public override bool IsReadOnly
        {
            get { return property.IsReadOnly; }
        }
        public override Type ComponentType
        {
            get { return typeof(ObjectClass); }
        }
        public override Type PropertyType
        {
            get { return typeof(string); }
        }
        /// <summary>
        /// A new converter is built on every read: with no Type it gets null, otherwise it gets the
        /// Name of each entry in Type.Values, in their order.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                if (property.Type == null)
                {
                    return new PropertyTypeConverter(null);
                }
                return new PropertyTypeConverter(property.Type.Values.ConvertAll(value => value.Name).ToArray());
            }
        }

        /// <summary>
        /// Reset is not offered and no value is marked for serialization, so ResetValue stays
        /// empty.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
        public override object GetValue(object component)
        {
            return property.Value;
        }
        public override void SetValue(object component, object value)
        {
            // OnValueChanged runs after the store, so handlers added with AddValueChanged for this
            // component see the new value.
            property.Value = value;
            OnValueChanged(component, EventArgs.Empty);
        }
    }
}
