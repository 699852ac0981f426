/*
 * WPF value converter that reduces a path string to its file name, and can be written directly in
 * XAML as a markup extension because ProvideValue hands back this same instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Markup;

namespace TitlePluginsInterfaces.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(string), typeof(string))]
    public class FileNameWithoutPathConverterExtension : MarkupExtension, IValueConverter
    {
        public FileNameWithoutPathConverterExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null stays null, and any other value is turned into a string first, so
            // "C:\titles\logo.png" becomes "logo.png".
            return value == null ? null : Path.GetFileName(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched, so the conversion only works one way.
            return Binding.DoNothing;
        }
    }
}
