/*
 * Declares the user32 call that brings the window with the given handle to the foreground.
 */
using System;
using System.Runtime.InteropServices;

namespace LordeVan
{
    static class NativeMethods
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
