/*
 * A XAML markup extension that doubles as a multi-binding converter: ProvideValue returns the
 * instance itself, and Convert ANDs every bool among the bound values while skipping values of any
 * other type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PriroRex {
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class BoolAndMultiConverterExtension : MarkupExtension, IMultiValueConverter {
        public BoolAndMultiConverterExtension() { }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            bool result = true;
            // A null or empty array gives false, but an array holding no bools at all gives true,
            // because result starts as true.
            if (values == null || values.Length == 0) return false;
            foreach (object value in values) {
                if (value is bool) {
                    result &= (bool)value;
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // Conversion is one-way only: nothing is pushed back to the binding sources.
            return null;
        }
    }
}
