/*
 * A XAML markup-extension converter that picks a button caption from a boolean. When the value is
 * true it returns the localized Start label, and when it is false it returns the Stop label.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LorriTix
{
    /// <summary>
    /// converts bool to button content string
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PausedToStartStopConverterExtension : MarkupExtension, IValueConverter
    {
        public PausedToStartStopConverterExtension() { }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                // The captions come from Helper.ResolveString, so a missing resource shows as an
                // empty caption.
                return (bool)value ? Helper.ResolveString("SLBasketballFIBAReferee:Strings:Btn_Start") :
                                                Helper.ResolveString("SLBasketballFIBAReferee:Strings:Btn_Stop");
            }

            // Non-boolean values, including null, return DoNothing, so the target keeps its
            // current content.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // The caption is never converted back into the source.
            return Binding.DoNothing;
        }
    }
}
