namespace PlayerViewPluginNS {
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// Enables a type check box from (column free, box checked, column blocked): a checked box can
    /// always be unchecked, an unchecked one only while the column is free, and none while blocked.
    /// </summary>
    public class BoolAndBoolMultiConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            bool[] flags = values.Select(v => v is bool && (bool)v).ToArray();
            return flags.Length >= 3 && (flags[0] || flags[1]) && !flags[2];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
