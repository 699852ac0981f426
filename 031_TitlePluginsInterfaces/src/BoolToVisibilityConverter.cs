/*
 * Binding converter that maps true to `Visible`, and false or null to `Hidden`.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Converts bool value to Visibility
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // `Hidden`, unlike `Collapsed`, keeps the element's layout space. A missing value
            // therefore leaves room for the element without showing it.
            if (value == null)
            {
                return Visibility.Hidden;
            }
            return (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
