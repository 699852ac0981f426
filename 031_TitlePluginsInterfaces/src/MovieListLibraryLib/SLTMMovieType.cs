/*
 * Enum of movie types with explicit values at -5, -2 and 1; every other member is one more than
 * the member before it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    [Guid("B4BC9F0D-9A1D-4251-95D9-E519939724CB")]
    public enum SLTMMovieType
    {
        eMovieType_VideoAndAudio = -5,
        eMovieType_AllAudio,
        eMovieType_AllImages,
        /// <summary>
        /// This is -2, the same value as eMovieType_AllMovies, so the two compare equal.
        /// </summary>
        eMovieType_Film,
        eMovieType_AllMovies = -2,
        eMovieType_All,
        /// <summary>
        /// eMovieType_All is -1 and this is 0, the enum's default value.
        /// </summary>
        eMovieType_Pause,
        eMovieType_Image = 1,
        eMovieType_Avi,
        eMovieType_Mpeg2,
        eMovieType_ASF,
        eMovieType_QT,
        eMovieType_Mxf,
        eMovieType_FFMpeg,
        eMovieType_Wav,
        /// <summary>
        /// This is 9, one past eMovieType_Wav at 8.
        /// </summary>
        eMovieType_Count
    }
}
