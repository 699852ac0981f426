/*
 * Converts a bool, or any value whose text parses as a bool, to Visible or Collapsed and back,
 * returning null when the requested target type is not the expected one.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SLStreamerLite
{
	/// <summary>
	/// Конвертер преобразующий bool в Visibility.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(Visibility))]
	class VisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (targetType != typeof(Visibility))
				return null;

			// bool.Parse accepts "True" or "false" in any letter case and throws on any other
			// text, for example "1".
			return (bool.Parse(value.ToString())) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (targetType != typeof(bool))
				return null;

			return ((Visibility)Enum.Parse(typeof(Visibility), value.ToString())) == Visibility.Visible;
		}
	}
}
