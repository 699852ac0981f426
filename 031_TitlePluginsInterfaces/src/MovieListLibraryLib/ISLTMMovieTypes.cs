using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    [Guid("C01820EB-B64E-4FA8-8583-F903956C21DA")]
    [ComImport()]
    public interface ISLTMMovieTypes
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetFilter([In] SLTMMovieType type);
    }
}
