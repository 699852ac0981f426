/*
 * Declares an IUnknown-based COM interface that takes an index and a locale identifier and returns
 * that target's name as a BSTR and a one-byte validity flag.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTitleHelperLib
{
    [ComImport()]
    [Guid("AA3504DB-A90F-43E5-BB1B-5AC96C365D57")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLTitleServerTargetMgrExt
    {
        void get_TargetInfoByIndex2([In] int TargetNumber, [In] uint LocaleID, [MarshalAs(UnmanagedType.BStr)] out string pTargetName, out sbyte pValid);
    };
}
