using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    [Guid("B5DA3527-A763-4D17-9D32-1A019FFF69BF")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLTMMovie
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Prepare([In] int targetUpperFieldFirst);

        [MethodImpl(MethodImplOptions.InternalCall)]
        IntPtr GetCurrShot(out int pCx, out int pCy);
    }
}
