/*
 * Supplies an optional fixed list of string choices to a property grid editor: with a list, the
 * grid offers a drop-down limited to those strings; with null, the property is edited as free
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RemultiplexerSimpleNS.PropertyGrid
{
    class PropertyTypeConverter : StringConverter
    {
        private string[] values;
        public PropertyTypeConverter(string[] values)
        {

            if (values == null)
            {
                this.values = null;
            }
            else
            {
                // Copies the array so later changes to the caller's array don't change the offered
                // choices.
                this.values = new string[values.Length];
                values.CopyTo(this.values, 0);
            }
        }

        public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return (this.values != null);
        }
        /// <summary>
        /// Returning true makes the list exclusive, so only listed strings can be chosen.
        /// </summary>
        public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return (this.values != null);
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (this.values != null)
            {
                return new StandardValuesCollection(this.values);
            }
            else
            {
                return null;
            }
        }
    }
}
