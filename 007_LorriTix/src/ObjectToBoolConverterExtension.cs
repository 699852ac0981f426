/*
 * A WPF binding converter that can be used directly in XAML as a markup extension. It turns any
 * bound value into true when it is non-null and false when it is null.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LorriTix
{
    /// <summary>
    /// converts object to bool
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ObjectToBoolConverterExtension : MarkupExtension, IValueConverter
    {
        public ObjectToBoolConverterExtension() { }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // The extension returns itself, so this one object serves as the converter.
            return this;
        }

        public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            return (value != null );
        }

        public object ConvertBack(object value, Type targetType, 
        object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way only, and DoNothing leaves the source unchanged.
            return Binding.DoNothing;
        }
    }
}
