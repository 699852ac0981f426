/*
 * Converts a collection of LanguageModel into true when it has at least one item. ProvideValue
 * returns the instance itself, so XAML can use the converter inline as a markup extension instead
 * of declaring it as a resource.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Markup;
using DRANEZA.Common.Models;

namespace DRANEZA.Common.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(ObservableCollection<LanguageModel>), typeof(bool))]
    public class CountBoolConverterExtension : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, or any other type including other collection types, gives false rather than an
            // error.
            ObservableCollection<LanguageModel> languages = value as ObservableCollection<LanguageModel>;
            if (languages == null)
                return false;

            return languages.Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // DoNothing leaves the source untouched, so the binding only flows one way.
            return Binding.DoNothing;
        }
    }
}
