/*
 * Declares a COM interface whose two methods run inside whatever unmanaged object implements it;
 * callers reach them through IUnknown-based vtable calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLRegServiceLib
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("FE921EAB-3AC1-4917-935B-87E96E2327B8")]
	public interface ISLRegRoot
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetRootKey([In] uint hkRoot, [In] [MarshalAs(UnmanagedType.BStr)] string keyRoot);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void ResetToDefaultRoot();
	}
}
