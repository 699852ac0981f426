/*
 * Embeds local copies of a COM movie-list library's creator interface and movie-type enum, matched
 * to the library's types by identifier instead of by a referenced interop assembly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
	[GuidAttribute("DF794EA2-A568-44DA-BEF4-0B2FD59E1E10")]
	[ComImportAttribute()]
	[TypeIdentifierAttribute]
	public interface ISLTMMovieCreator
	{
		[return: MarshalAsAttribute(UnmanagedType.Interface)]
		[DispIdAttribute(3)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		ISLTMMovie CreateMovie([InAttribute] SLTMMovieType type, [InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string fileName, [InAttribute] int duration, [InAttribute] int fadeIn, [InAttribute] int fadeOut);
	}

	[GuidAttribute("B4BC9F0D-9A1D-4251-95D9-E519939724CB")]
	[TypeIdentifierAttribute("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieType")]
	public enum SLTMMovieType
	{
		eMovieType_VideoAndAudio = -5,
		eMovieType_AllAudio = -4,
		eMovieType_AllImages = -3,
		/// <summary>
		/// Film and AllMovies share -2, so formatting that value may print either name; negative
		/// values sit outside the nine types numbered 0 to 8 that Count counts.
		/// </summary>
		eMovieType_Film = -2,
		eMovieType_AllMovies = -2,
		eMovieType_All = -1,
		eMovieType_Pause = 0,
		eMovieType_Image = 1,
		eMovieType_Avi = 2,
		eMovieType_Mpeg2 = 3,
		eMovieType_ASF = 4,
		eMovieType_QT = 5,
		eMovieType_Mxf = 6,
		eMovieType_FFMpeg = 7,
		eMovieType_Wav = 8,
		eMovieType_Count = 9
	}
}
