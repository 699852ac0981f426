// Stand-in for the machine-key part of the SLRegServiceLib COM server (coclass SLLocalMachineKey),
// which can't be had here: one named key under HKEY_LOCAL_MACHINE\Software\PrivaDor-NSK, kept in the
// registry (Mono's registry is file-backed). Like the server, a missing key or value is an error.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SLRegServiceLib
{
    public interface ISLRegKey
    {
        void Create(string keyName);
        void Open(string keyName, uint samDesired);
        void Close();
        void QueryStringValue(string valueName, out string value);
        void SetStringValue(string valueName, string value, uint type);
        void QueryDWORDValue(string valueName, out uint value);
        void SetDWORDValue(string valueName, uint value);
    }

    public class SLLocalMachineKey : ISLRegKey
    {
        private const string RootPath = @"Software\PrivaDor-NSK\";
        private const uint KEY_SET_VALUE = 0x0002, KEY_CREATE_SUB_KEY = 0x0004;
        private const uint REG_EXPAND_SZ = 2;
        private const int E_FILENOTFOUND = unchecked((int)0x80070002), E_INVALIDSTATE = unchecked((int)0x8007139F);

        private RegistryKey _key;

        /// <summary>Opens the key for reading and writing, creating it when missing.</summary>
        public void Create(string keyName)
        {
            Close();
            _key = Registry.LocalMachine.CreateSubKey(RootPath + keyName);
        }

        /// <summary>Opens an existing key; samDesired is a Win32 access mask (KEY_READ, KEY_WRITE, ...).</summary>
        public void Open(string keyName, uint samDesired)
        {
            Close();
            _key = Registry.LocalMachine.OpenSubKey(RootPath + keyName, (samDesired & (KEY_SET_VALUE | KEY_CREATE_SUB_KEY)) != 0);
            if (_key == null)
                throw new COMException("The key " + keyName + " does not exist.", E_FILENOTFOUND);
        }

        public void Close()
        {
            if (_key != null)
            {
                _key.Close();
                _key = null;
            }
        }

        public void QueryStringValue(string valueName, out string value)
        {
            value = Query(valueName) as string;
            if (value == null)
                throw new COMException("The value " + valueName + " is not a string.", E_FILENOTFOUND);
        }

        /// <summary>type is REG_SZ (1) or REG_EXPAND_SZ (2).</summary>
        public void SetStringValue(string valueName, string value, uint type)
        {
            Key.SetValue(valueName, value, type == REG_EXPAND_SZ ? RegistryValueKind.ExpandString : RegistryValueKind.String);
        }

        public void QueryDWORDValue(string valueName, out uint value)
        {
            object v = Query(valueName);
            if (!(v is int))
                throw new COMException("The value " + valueName + " is not a DWORD.", E_FILENOTFOUND);
            value = unchecked((uint)(int)v);
        }

        public void SetDWORDValue(string valueName, uint value)
        {
            Key.SetValue(valueName, unchecked((int)value), RegistryValueKind.DWord);
        }

        private RegistryKey Key
        {
            get
            {
                if (_key == null)
                    throw new COMException("No key is open.", E_INVALIDSTATE);
                return _key;
            }
        }

        private object Query(string valueName)
        {
            object v = Key.GetValue(valueName);
            if (v == null)
                throw new COMException("The value " + valueName + " does not exist.", E_FILENOTFOUND);
            return v;
        }
    }

    /// <summary>The coclass name the interop gives the same server.</summary>
    public class SLLocalMachineKeyClass : SLLocalMachineKey
    {
    }
}
