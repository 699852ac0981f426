/*
 * COM interop interface imported by GUID. It extends ISLTMMovie3 with four read-only integer
 * properties, Unprepare and Prepare2, and two methods whose int results are marshalled as
 * UnmanagedType.Error. Because it is declared as an IUnknown interface with ComImport, calls go
 * through the vtable in declaration order, so its members must not be reordered. TypeIdentifier
 * marks it for type equivalence.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("E71725A0-BFE5-484C-B27A-A25A08DC6DEB")]
    [TypeIdentifier]
    public interface ISLTMMovie4 : ISLTMMovie3
    {
        [DispId(0x6001000B)]
        int cx { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x6001000C)]
        int cy { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x6001000D)]
        int Is24Bits { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x6001000E)]
        int WithAlpha { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        void Unprepare();

        int Prepare2([In] int targetUpperFieldFirst);

        [return: MarshalAs(UnmanagedType.Error)]
        int IncrementShotNumberHr([In] int shots, ref int pRestShot);

        [return: MarshalAs(UnmanagedType.Error)]
        int GetCurrShotHr(out int pCx, out int pCy, out int pAlpha, IntPtr ppShot);
    }
}
