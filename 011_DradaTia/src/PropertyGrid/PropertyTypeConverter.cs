/*
 * A string converter that can offer a fixed list of choices. Given an array, it reports the list
 * as standard values and, being exclusive, limits the property to those entries; given null, it
 * reports no standard values and acts as a plain string converter.
 */
using System;
using System.ComponentModel;


namespace DradaTia.PropertyGrid
{
    class PropertyTypeConverter : StringConverter
    {
        string[] values;
        public PropertyTypeConverter(string[] values)
        {
            if (values == null)
            {
                this.values = null;
                return;
            }
            // The array is copied, so later changes to the caller's array do not alter the offered
            // choices.
            this.values = new string[values.Length];
            values.CopyTo(this.values, 0);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return this.values != null;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive tells the grid that only the listed values are valid, instead of also
            // allowing free typing.
            return this.values != null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (this.values == null)
            {
                return null;
            }
            return new StandardValuesCollection(this.values);
        }
    }
}
