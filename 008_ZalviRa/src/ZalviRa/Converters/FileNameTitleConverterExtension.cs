/*
 * Builds a window title from two values in a WPF multi-binding: a path, of which only the
 * file-name part is shown, and a bool that appends an asterisk when true. ProvideValue returns the
 * instance itself, so the class can be written directly as a converter in XAML. Malformed input
 * falls back to the plain localized title.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Markup;

using ZalviRa.Localization;

namespace ZalviRa.Converters
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    [ValueConversion(typeof(string), typeof(string))]
    class FileNameTitleConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Two DoNothing entries, one per bound value, so ConvertBack leaves both sources
        /// unchanged.
        /// </summary>
        private Object[] _nothing = new Object[] { Binding.DoNothing, Binding.DoNothing };

        public FileNameTitleConverterExtension()
            : base()
        { }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exactly two values with a bool second are required; anything else, such as an unset
            // binding value, yields only the base title.
            if (values == null || values.Length != 2 || !(values[1] is bool))
            {
                return Helper.ResolveString("Title_Main");
            }

            string titleFileName = string.Empty;

            try
            {
                // A null first value, or a path Path.GetFileName rejects, throws here and ends in
                // the base title as well.
                titleFileName = Path.GetFileName(values[0].ToString());
            }
            catch(Exception)
            {
                return Helper.ResolveString("Title_Main");
            }

            // For example "C:\docs\a.xml" with true gives the localized title followed by " -
            // a.xml*"; with false the asterisk is left off.
            return string.Format("{0} - {1}{2}",
                Helper.ResolveString("Title_Main"),
                titleFileName,
                ((bool)values[1]) ? "*" : string.Empty
                );
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return _nothing;
        }
    }
}
