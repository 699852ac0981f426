using WPFLocalizeExtension.Extensions;

namespace LanvaRex
{
    public static class Helper
    {
        /// <summary>
        /// Looks up a "CallaTo:Strings:Key" string in the current culture; a key that does not
        /// resolve, or any failure, gives an empty string.
        /// </summary>
        public static string ResolveString(string locExtString)
        {
            try
            {
                string locStr;
                LocExtension locExt = new LocExtension(locExtString);
                if (!locExt.ResolveLocalizedValue(out locStr))
                    locStr = string.Empty;
                return locStr;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
