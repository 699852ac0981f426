/*
 * Wraps a creatable COM class: constructing it makes the runtime create the COM object identified
 * by the GUID, and both methods forward to that object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLRegServiceLib
{
	[Guid("AF581F2B-A951-489B-AFE6-8D6D9D2D0B16")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	public class SLDefaultDirectoriesClass : ISLDefaultDirectories, SLDefaultDirectories
	{
		/// <summary>
		/// With extern and no managed body, the call goes to the COM object, and the returned BSTR
		/// becomes a managed string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetDefaultDirectory();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetSettingsDirectory();
	}
}
