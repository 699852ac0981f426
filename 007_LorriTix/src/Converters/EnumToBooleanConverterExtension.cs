/*
 * Binds a boolean target, such as a radio button, to one value selected by the converter
 * parameter, and writes that parameter back only when the target turns true.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LorriTix.Converters {
	internal class EnumToBooleanConverterExtension : MarkupExtension, IValueConverter {
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}

		public EnumToBooleanConverterExtension() {
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return value.Equals(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// An unchecked control returns Binding.DoNothing, so the source keeps whatever value
			// another checked control set.
			if (!value.Equals(true)) {
				return Binding.DoNothing;
			}
			return parameter;
		}
	}
}
