/*
 * Holds a GPI name and an OnUp value and stores them as Name and OnUp under a current-user
 * registry key, either the base key or a subkey named by subFolder.
 */
using System;
using Microsoft.Win32;

namespace LorriTix
{
  public class GPIDesc : ICloneable
  {
    private const string s_baseSubKey = "Software\\BelnoTia\\SLBasketballFIBAReferee";
    private const string s_specialSubKey = "Software\\BelnoTia\\SLBasketballFIBAReferee\\{0}";
    private const string s_name = "Name";
    private const string s_onUp = "OnUp";

    public string Name;
    public int OnUp = 1;

    /// <summary>
    /// Leaves both fields unchanged when the key is absent; an OnUp value that does not parse
    /// becomes 0.
    /// </summary>
    public void Load(string subFolder)
    {
      string actualSubkey = s_baseSubKey;
      if (!string.IsNullOrEmpty(subFolder)) actualSubkey = string.Format(s_specialSubKey, subFolder);
      using (var key = Registry.CurrentUser.OpenSubKey(actualSubkey))
      {
        if (key != null)
        {
          Name = key.GetValue(s_name, null) as string;

          int onUp;
          if (!int.TryParse(key.GetValue(s_onUp, 0).ToString(), out onUp)) onUp = 0;
          OnUp = onUp;
        }
      }
    }

    /// <summary>
    /// Writes nothing while Name is null.
    /// </summary>
    public void Save(string subFolder)
    {
      string actualSubkey = s_baseSubKey;
      if (!string.IsNullOrEmpty(subFolder)) actualSubkey = string.Format(s_specialSubKey, subFolder);
      using (var key = Registry.CurrentUser.CreateSubKey(actualSubkey))
      {
        if (key != null && Name != null)
        {
          key.SetValue(s_name, Name, RegistryValueKind.String);
          key.SetValue(s_onUp, OnUp, RegistryValueKind.DWord);
        }
      }
    }

    /// <summary>
    /// GPIDlg edits a copy made here, so a cancelled dialog leaves the caller's object untouched.
    /// </summary>
    public object Clone()
    {
      return new GPIDesc() { Name = Name, OnUp = OnUp};
    }
  }
}
