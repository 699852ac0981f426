/*
 * Holds one GPI input setting, its name and whether it reacts to the up or the down counter, and
 * keeps it as Name and OnUp values under a fixed HKEY_CURRENT_USER key, optionally in a named
 * subkey. Load leaves both fields unchanged when the key is absent, and Clone copies both into a
 * new instance.
 */
using System;
using Microsoft.Win32;

namespace LandeDex
{
    public class GPIDesc : ICloneable
    {
        #region OnUp
        /// <summary>
        /// 1 makes GPIMgr watch the input's up counter; any other value selects the down counter.
        /// </summary>
        public int OnUp = 1;
        #endregion // OnUp
        #region Name
        public string Name;
        #endregion // Name

        #region Operations

        #region Load()

        public void Load(string subFolder)
        {
            string regVal = "Software\\BelnoTia\\RenbeNix";
            if (!String.IsNullOrEmpty(subFolder))
            {
                regVal = String.Format("Software\\BelnoTia\\RenbeNix\\{0}", subFolder);
            }

            using (RegistryKey tmpKey = Registry.CurrentUser.OpenSubKey(regVal))
            {
                if (tmpKey != null)
                {
                    // Becomes null when the value is missing or is not a string.
                    Name = (tmpKey.GetValue("Name", null) as string);

                    int onUp;
                    // A missing or non-numeric OnUp loads as 0 (down counter), unlike the field's
                    // default of 1.
                    if (!Int32.TryParse(tmpKey.GetValue("OnUp", 0).ToString(), out onUp))
                    {
                        onUp = 0;
                    }
                    OnUp = onUp;
                }
            }
        }

        #endregion // Load()
        #region Save()

        /// <summary>
        /// CreateSubKey opens the key or creates it. A null Name removes the stored name.
        /// </summary>
        public void Save(string subFolder)
        {
            string regVal = "Software\\BelnoTia\\RenbeNix";
            if (!String.IsNullOrEmpty(subFolder))
            {
                regVal = String.Format("Software\\BelnoTia\\RenbeNix\\{0}", subFolder);
            }

            using (RegistryKey tmpKey = Registry.CurrentUser.CreateSubKey(regVal))
            {
                if (tmpKey != null)
                {
                    if (Name != null)
                    {
                        tmpKey.SetValue("Name", Name, RegistryValueKind.String);
                    }
                    else
                    {
                        tmpKey.DeleteValue("Name", false);
                    }
                    // Stored as a DWORD, so Load reads it back as an integer.
                    tmpKey.SetValue("OnUp", OnUp, RegistryValueKind.DWord);
                }
            }
        }

        #endregion // Save()
        #endregion // Operations

        #region ICloneable Members

        public object Clone()
        {
            GPIDesc myClone = new GPIDesc();
            myClone.Name = Name;
            myClone.OnUp = OnUp;
            return myClone;
        }

        #endregion
    }
}
