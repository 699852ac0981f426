/*
 * Converts a time in seconds to an "mm:ss" string for one-way WPF bindings; ProvideValue returns
 * the instance so it can be used directly as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace LandeDex
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TimeToStringConverterExtension : MarkupExtension, IValueConverter
    {
        public TimeToStringConverterExtension() : base()
        {
        }
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {
                // A null value leaves the target unchanged.
                return Binding.DoNothing;
            }

            // Fractions are dropped and hours fold into minutes: 3725.9 gives 62:05.
            double time = (double)value;
            TimeSpan timeSpan = new TimeSpan(0, 0, (int)time);
            int min = timeSpan.Minutes + timeSpan.Hours * 60;
            return string.Format("{0}:{1}", min.ToString("00"), timeSpan.Seconds.ToString("00"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back is not supported.
            return Binding.DoNothing;
        }
    }
}
