/*
 * Declares a COM interface, reached through IUnknown, whose single method passes an integer index
 * and a string marshalled as a BSTR.
 */
namespace BeltaDexDialogLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBeltaDexSetString
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetString([In] int lIndex, [In, MarshalAs(UnmanagedType.BStr)] string bstrString);
    }
}
