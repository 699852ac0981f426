/*
 * Inverse of `BoolToVisibilityConverter`: true maps to `Hidden` and false to `Visible`. A null
 * value is also `Hidden`, so it is not simply the negation.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Converts negative value of bool to Visibility
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverterNeg : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Null does not count as false here; the element stays hidden rather than being shown.
            if (value == null)
            {
                return Visibility.Hidden;
            }
            return (bool)value ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
