/*
 * Maps enumVotingType values to localized display text for WPF bindings. Convert forwards a
 * non-null value to ConvertToString, which looks up one resource key per member; ConvertBack
 * leaves the source untouched, so the conversion works one way only.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using ZalviRa.Localization;
using ZalviRa.ViewModels;

namespace ZalviRa.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(enumVotingType), typeof(string))]
    class VotingTypeStringConverterExtension : MarkupExtension, IValueConverter
    {
        public VotingTypeStringConverterExtension()
            : base()
        { }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Can also be called directly from code, without going through a binding.
        /// </summary>
        public string ConvertToString(enumVotingType vt)
        {
            switch (vt)
            {
                case enumVotingType.Single: return Helper.ResolveString("EnumVotingType_Single");
                case enumVotingType.Multi: return Helper.ResolveString("EnumVotingType_Multi");
                case enumVotingType.None: return Helper.ResolveString("EnumVotingType_None");
                // A value outside the three named members, such as a cast integer 7, gets the
                // Single text.
                default: return Helper.ResolveString("EnumVotingType_Single");
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null passes through as null instead of a looked-up string.
            if (value == null)
            {
                return null;
            }

            // A non-null value boxed from an unrelated type, such as a string, makes this unboxing
            // cast throw InvalidCastException.
            enumVotingType vt = (enumVotingType)value;
            return this.ConvertToString(vt);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }
}
