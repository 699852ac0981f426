/*
 * XAML converter that maps a bool to a localized button caption: true gives the Start text and
 * false the Stop text.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;


namespace PriroRex
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PausedToStartStopConverterExtension : MarkupExtension, IValueConverter
    {
        public PausedToStartStopConverterExtension() : base()
        {
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Both captions are looked up on every conversion through Helper.ResolveString, so a
        /// missing key shows an empty caption. A non-bool value returns Binding.DoNothing, which
        /// leaves the target's current value unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                string s;
                if ((bool)value)
                {
                    s = Helper.ResolveString("RenraLio:Strings:Btn_Start");
                }
                else
                {
                    s = Helper.ResolveString("RenraLio:Strings:Btn_Stop");
                }
                return s;
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// One-way only: nothing is converted back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

    }
}
