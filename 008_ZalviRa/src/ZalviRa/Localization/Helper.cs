using WPFLocalizeExtension.Extensions;

namespace ZalviRa.Localization
{
  public class Helper
  {
    /// <summary>
    /// The lookup key is "prefix:key", for example "ZalviRa:Strings:Title_Main". Failed lookups
    /// and exceptions give an empty string.
    /// </summary>
    public static string ResolveString(string locExtString, string prefix = "ZalviRa:Strings")
    {
      try
      {
        string locRes;
        if (!new LocExtension($"{prefix}:{locExtString}").ResolveLocalizedValue(out locRes))
          locRes = string.Empty;
        return locRes;
      }
      catch
      {
        return string.Empty;
      }
    }
  }
}
