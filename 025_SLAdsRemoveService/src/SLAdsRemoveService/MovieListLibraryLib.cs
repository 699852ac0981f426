/*
 * Two COM interfaces imported by their GUIDs. ISLTMMovie is a vtable interface based on IUnknown.
 * ISLTMMovieTypes.GetFilter has dispatch id 1, and its BSTR result is marshalled to a string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
	[GuidAttribute("B5DA3527-A763-4D17-9D32-1A019FFF69BF")]
	[ComImportAttribute()]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLTMMovie
	{
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		int Prepare([InAttribute] int targetUpperFieldFirst);

		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		IntPtr GetCurrShot(out int pCx, out int pCy);
	}

	[GuidAttribute("C01820EB-B64E-4FA8-8583-F903956C21DA")]
	[ComImportAttribute()]
	public interface ISLTMMovieTypes
	{
		[return: MarshalAsAttribute(UnmanagedType.BStr)]
		[DispIdAttribute(1)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		string GetFilter([InAttribute] SLTMMovieType type);
	}
}
