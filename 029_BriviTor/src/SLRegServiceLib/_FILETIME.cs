/*
 * Mirrors the native 64-bit FILETIME as two 32-bit halves, 4-byte packed.
 */
using System.Runtime.InteropServices;

namespace SLRegServiceLib
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct _FILETIME
	{
		public uint dwLowDateTime;

		public uint dwHighDateTime;
	}
}
