using System;
using System.Runtime.InteropServices;
namespace LanvaRex
{
  delegate Int32 BrowseCallBackProc(IntPtr hwnd, Int32 msg, IntPtr lp, IntPtr wp);

  /// <summary>
  /// Sequential layout mirrors the shell's BROWSEINFO; field order and types must stay as declared.
  /// </summary>
  struct BrowseInfo
  {
    public IntPtr hwndOwner;
    public IntPtr pidlRoot;
    [MarshalAs(UnmanagedType.LPTStr)]
    public string displayName;
    [MarshalAs(UnmanagedType.LPTStr)]
    public string title;
    public Int32 flags;
    [MarshalAs(UnmanagedType.FunctionPtr)]
    public BrowseCallBackProc callback;
    public IntPtr lparam;
  }

  /// <summary>
  /// COM IMalloc; method order fixes the vtable slots and must not change.
  /// </summary>
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("00000002-0000-0000-C000-000000000046")]
  internal interface IMalloc
  {
    [PreserveSig]
    IntPtr Alloc(IntPtr cb);
    [PreserveSig]
    IntPtr Realloc(IntPtr pv, IntPtr cb);
    [PreserveSig]
    void Free(IntPtr pv);
    [PreserveSig]
    IntPtr GetSize(IntPtr pv);
    [PreserveSig]
    int DidAlloc(IntPtr pv);
    [PreserveSig]
    void HeapMinimize();
  }

}
