/*
 * Reads and writes string registry values through Advapi32 with an explicit registry view, so a
 * process can reach either the 32-bit or the 64-bit view whatever its own bitness. RegHive holds
 * the predefined root handles. The get methods open, query and close a key, while SetRegKey64
 * creates or opens a key, writes to it and closes it. Each public method pairs a successful open
 * with a close in a finally block.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Read64bitRegistryFrom32bitApp
{
    public static class RegHive
    {
        /// <summary>
        /// Predefined root key handles from the Win32 API, passed as the hKey of the open and
        /// create calls.
        /// </summary>
        public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002u;
        public static UIntPtr HKEY_CURRENT_USER = (UIntPtr)0x80000001u;
    }

    public static class RegistryWOW6432
    {
        [DllImport("Advapi32.dll")]
        static extern UInt32 RegOpenKeyEx(UIntPtr hKey, string lpSubKey, UInt32 ulOptions, Int32 samDesired, out Int32 phkResult);

        [DllImport("Advapi32.dll")]
        static extern UInt32 RegCloseKey(int hKey);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType,
            System.Text.StringBuilder lpData, ref uint lpcbData);
        
        [DllImport("advapi32.dll")]
        public static extern int RegSetValueEx(int hKey, string lpValueName, int Reserved, uint dwType, System.Text.StringBuilder lpData, uint cbData);

        [DllImport("advapi32.dll")]
        public static extern int RegCreateKeyEx(UIntPtr hKey, string lpSubKey,
            uint Reserved, string lpClass, uint dwOptions, int samDesired,
            string lpSecurityAttributes, out int phkResult, out uint lpdwDisposition);


        /// <summary>
        /// Reads from the 64-bit view by passing the 64-bit flag to the four-argument overload.
        /// </summary>
        public static string GetRegKey64(UIntPtr inHive, String inKeyName, String inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName);
        }
        /// <summary>
        /// Reads from the 32-bit view by calling the same four-argument GetRegKey64, since the
        /// flag, not the method name, selects the view.
        /// </summary>
        public static string GetRegKey32(UIntPtr inHive, String inKeyName, String inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName);
        }

        /// <summary>
        /// Opens the key with query access (1) OR'd with the chosen view flag, so one routine
        /// serves both views. The key is opened under the root key given by inHive.
        /// </summary>
        public static string GetRegKey64(UIntPtr inHive, String inKeyName, RegSAM in32or64key, String inPropertyName)
        {
            // Stays 0 when the open fails, which is how the finally block knows there is no handle
            // to close.
            int hkResult = 0;

            try
            {
                uint lResult = RegOpenKeyEx(inHive, inKeyName, 0, 1 | (int)in32or64key, out hkResult);
                // A nonzero Win32 status from the open yields null, whereas an exception from any
                // call yields string.Empty, so callers can tell the two cases apart.
                if (lResult != 0)
                {
                    return null;
                }
                uint lpType = 0;
                // The size passed to the query and the builder's capacity are both 1024.
                uint lpcbData = 1024;
                StringBuilder valueBuffer = new StringBuilder(1024);

                RegQueryValueEx(hkResult, inPropertyName, 0, ref lpType, valueBuffer, ref lpcbData);

                // If the query writes nothing into the buffer, the result is an empty string
                // rather than null.
                return valueBuffer.ToString();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (hkResult != 0)
                {
                    RegCloseKey(hkResult);
                }
            }
        }


        /// <summary>
        /// Writes propertyVal as a string value (type 1, REG_SZ) in the chosen view, creating the
        /// key path when it does not exist.
        /// </summary>
        public static void SetRegKey64(UIntPtr inHive, String inKeyName, RegSAM in32or64key, String inPropertyName, string propertyVal)
        {
            int hkResult = 0;
            uint dispResult = 0;

            try
            {
                // Creates the key if absent, with set-value access (2) plus the view flag; like
                // the reader it uses inHive as the root key.
                int lResult = RegCreateKeyEx(inHive, inKeyName, 0, null, 0, 2 | (int)in32or64key, null, out hkResult, out dispResult);

                // A failed create or write throws with the Win32 error code, so the caller does not
                // take the value as stored.
                if (lResult != 0)
                {
                    throw new System.ComponentModel.Win32Exception(lResult);
                }

                StringBuilder valueBuffer = new StringBuilder(propertyVal);

                // The builder's character count is passed as the data size.
                lResult = RegSetValueEx(hkResult, inPropertyName, 0, 1, valueBuffer, (uint)valueBuffer.Length);
                if (lResult != 0)
                {
                    throw new System.ComponentModel.Win32Exception(lResult);
                }
            }
            finally
            {
                if (hkResult != 0)
                {
                    RegCloseKey(hkResult);
                }
            }
        }
    }
}
