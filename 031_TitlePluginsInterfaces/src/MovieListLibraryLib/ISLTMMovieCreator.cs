/*
 * COM interop interface for creating movie objects. Init sets a frame rate, default duration and
 * default fades, plus an optional language id that defaults to 0. CreateMovie builds an ISLTMMovie
 * of a given SLTMMovieType from a file name passed as a BSTR.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    [ComImport()]
    [Guid("DF794EA2-A568-44DA-BEF4-0B2FD59E1E10")]
    public interface ISLTMMovieCreator
    {
        [DispId(1)]
        void Init([In] double frameRate, [In] int defDuration, [In] int defFadeIn, [In] int defFadeOut, [In] ushort langId = 0);

        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISLTMMovie CreateMovie([In] SLTMMovieType type, [In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] int duration, [In] int fadeIn, [In] int fadeOut);
    }
}
