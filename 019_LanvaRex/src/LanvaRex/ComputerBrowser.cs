/*
 * Shows the Windows shell's browse-for-folder dialog limited to computers and rooted at the
 * network folder, and returns the name of the computer picked. GetComputerName gets the shell
 * allocator, gets the network folder's item ID list as the root, fills a BrowseInfo and calls
 * SHBrowseForFolder, which writes the name into displayName. Both item ID lists come from the
 * shell and are freed through that allocator in the finally block.
 */
using System;
using System.Runtime.InteropServices;
namespace LanvaRex
{
  delegate Int32 BrowseCallBackProc(IntPtr hwnd, Int32 msg, IntPtr lp, IntPtr wp);

  /// <summary>
  /// Field order and types follow the Win32 BROWSEINFO layout that SHBrowseForFolder reads, so
  /// fields must not be reordered or retyped.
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
    public Int32 image;
  }

  /// <summary>
  /// Calls bind by vtable slot, so these methods must stay in the order of the COM IMalloc
  /// interface.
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

  /// <summary>
  /// The shell's computer picker, rooted at the network neighbourhood.
  /// </summary>
  static class ComputerBrowser
  {
    private const int CSIDL_NETWORK = 0x0012;
    private const int BIF_BROWSEFORCOMPUTER = 0x1000;
    private const int MAX_PATH = 260;

    [DllImport("shell32.dll")]
    private static extern int SHGetMalloc(out IMalloc ppMalloc);
    [DllImport("shell32.dll")]
    private static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);
    [DllImport("shell32.dll")]
    private static extern IntPtr SHBrowseForFolder(ref BrowseInfo bi);

    /// <summary>
    /// Returns the chosen computer's name, or null when the user cancels.
    /// </summary>
    public static string GetComputerName(string title)
    {
      IMalloc malloc;
      IntPtr root = IntPtr.Zero, pidl = IntPtr.Zero;
      SHGetMalloc(out malloc);
      try
      {
        SHGetSpecialFolderLocation(IntPtr.Zero, CSIDL_NETWORK, out root);
        BrowseInfo bi = new BrowseInfo();
        bi.pidlRoot = root;
        // The shell writes the name into this field, so it must already hold MAX_PATH characters;
        // on return the marshaller reads it back up to its first nul.
        bi.displayName = new string('\0', MAX_PATH);
        bi.title = title;
        bi.flags = BIF_BROWSEFORCOMPUTER;
        pidl = SHBrowseForFolder(ref bi);
        // A zero item ID list means the user cancelled.
        return pidl != IntPtr.Zero ? bi.displayName : null;
      }
      finally
      {
        if (pidl != IntPtr.Zero)
          malloc.Free(pidl);
        if (root != IntPtr.Zero)
          malloc.Free(root);
      }
    }
  }

}
