/*
 * Redeclares two COM interfaces as ComImport types, so that a COM object can be cast to them and
 * its about-dialog and string-setting methods called through runtime interop.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Security.Permissions;
using BeltaDex;

namespace BeltaDexDialogLib
{
    [ComImport]
    [Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
    public interface IShowAboutDlgDispatch
    {
        /// <summary>
        /// DispId 1 matches the dual interface declared in BeltaDex.
        /// </summary>
        [DispId(1)]
        void ShowAboutDlg2([In] Int64 lParentHwnd, [In] Int64 lModuleHandle, [In] Int32 lIconID, [In] Int32 lUserLicenseRequire, [In] Int32 lLocale);

    }

    [ComImport]
    [Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBeltaDexSetString
    {
        void SetString([In] Int32 lIndex, [In][MarshalAs(UnmanagedType.BStr)] String bstrString);

    }

}
