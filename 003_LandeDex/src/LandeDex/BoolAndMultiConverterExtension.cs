/*
 * Combines several bound values into one logical AND for a MultiBinding. Because ProvideValue
 * hands back the same instance, the class can be written inline in XAML as both the markup
 * extension and the converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LandeDex
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class BoolAndMultiConverterExtension : MarkupExtension, IMultiValueConverter
    {
        #region MarkupExtension
        public BoolAndMultiConverterExtension() {}

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion

        #region IMultiValueConverter
        public object Convert(object[] values, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = true;
            
            // A null or empty value set yields false. A non-empty set with no bool in it yields
            // true, because result starts out true.
            if (values == null || values.Length == 0)
                return false;

            foreach (object value in values)
            {
                // Values that are not bool, such as an unset binding or null, are skipped rather
                // than counted as false; e.g. {true, null, false} gives false, {true, "x"} gives
                // true.
                if (value is bool)
                    result &= (bool)value;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported; nothing is converted back.
            return null;
        }
        #endregion
    }
}
