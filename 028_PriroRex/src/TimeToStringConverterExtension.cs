/*
 * Converts a number of seconds, given as a double, into minutes and seconds text for one-way WPF
 * bindings. ProvideValue returns the instance itself, so XAML can create the converter inline as a
 * markup extension.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;

namespace PriroRex
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TimeToStringConverterExtension : MarkupExtension, IValueConverter
    {
        public TimeToStringConverterExtension()
        { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;

            // The value must be a boxed double, and fractions are cut off, so 125.7 becomes 125
            // seconds and then "02:05".
            Double totalSeconds = (Double)value;
            TimeSpan timeSpan = new TimeSpan(0, 0, (int)totalSeconds);
            // Only the minutes within the hour are shown, so 3725 seconds also gives "02:05".
            return String.Format("{0}:{1}", timeSpan.Minutes.ToString("00"),
                                timeSpan.Seconds.ToString("00"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Edits from the target are never written back to the source.
            return Binding.DoNothing;
        }
    }
}
