/*
 * Binding converter where true gives Visible and false gives Collapsed; converting back yields
 * true only for Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace DradaTia
{
	[ValueConversion(typeof(Boolean), typeof(Visibility))]
	class VisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Other target types yield null; the value is parsed from its string form, so "True"
			// or "false" strings also convert.
			if (targetType != typeof(Visibility))
			{
				return null;
			}

			return Boolean.Parse(value.ToString()) ? Visibility.Visible : Visibility.Collapsed;
		}

		//--------------------------------------------------
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(Boolean))
			{
				return null;
			}

			return ((Visibility)Enum.Parse(typeof(Visibility), value.ToString())) == Visibility.Visible;
		}
	}
}
