/*
 * XAML converter that turns any bound value into a bool: true when the value is non-null, false
 * when it is null.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;


namespace PriroRex
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ObjectToBoolConverterExtension : MarkupExtension, IValueConverter
    {
        public ObjectToBoolConverterExtension() : base()
        {
        }

        /// <summary>
        /// Returning the instance lets XAML use the extension inline as the converter itself.
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value != null);
        }

        /// <summary>
        /// Binding.DoNothing keeps two-way bindings from writing anything back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
