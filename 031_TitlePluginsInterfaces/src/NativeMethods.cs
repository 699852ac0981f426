/*
 * Exposes Kernel32 RtlMoveMemory as CopyMemory, which copies Length bytes between two raw memory
 * addresses.
 */
using System;
using System.Runtime.InteropServices;

namespace TitlePluginsInterfaces
{

    public class NativeMethods
    {
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(System.IntPtr Destination, System.IntPtr Source, int Length);
    }
}
