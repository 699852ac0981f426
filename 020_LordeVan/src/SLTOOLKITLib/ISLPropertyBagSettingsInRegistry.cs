/*
 * Declares an IUnknown-based COM interface whose one method passes a native object a registry key
 * handle and a key string.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTOOLKITLib
{
    [ComImport()]
    [Guid("B7CF6DA3-2E7A-47D7-A3C0-12840C9E9368")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLPropertyBagSettingsInRegistry
    {
        void SetRegistryKey([In] uint hKey, [In] [MarshalAs(UnmanagedType.BStr)] string KeyStr);
    }
}
