/*
 * XAML markup extension that supplies itself as a one-way converter, showing a number of seconds
 * as minutes and seconds.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LorriTix
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TimeToStringConverterExtension : MarkupExtension, IValueConverter
    {
        public TimeToStringConverterExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) 
                return Binding.DoNothing;
            // A value that is not a boxed double throws on unboxing. Fractions are cut off and
            // hours are dropped, so 3725.9 shows as "02:05".
            Double iTimeD = (Double)value;
            TimeSpan ts = new TimeSpan(0, 0, (int)iTimeD);
            return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        /// <summary>
        /// Only one-way binding is supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
