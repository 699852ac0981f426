/*
 * COM interop declarations for the Windows Shell: IShellDispatch6 exposes BrowseForFolder, which
 * opens a folder picker and returns a Folder whose Title property is its default member. Both
 * interfaces are marked TypeIdentifier, so they are matched by GUID with the shell's type library.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Shell32
{
    [ComImport]
    [Guid("286E6F1B-7113-4355-9562-96B7E9D64C54")]
    [TypeIdentifier]
    public interface IShellDispatch6 : IShellDispatch5
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743811)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Shell32.Folder BrowseForFolder([In] int Hwnd, [In, MarshalAs(UnmanagedType.BStr)] string Title, [In] int Options, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RootFolder);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [DefaultMember("Title")]
    public interface Folder
    {
        [DispId(0)]
        string Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
