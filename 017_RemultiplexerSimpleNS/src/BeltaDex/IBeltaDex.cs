using System;
using System.Runtime.InteropServices;

namespace BeltaDex
{
    [Guid("8D578F9B-D703-4377-A3B3-A59CC0991AC7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)192)]
    public interface IShowAboutDlg
    {
        [DispId(1610678272)]
        void ShowAboutDlg(Int32 lParentHwnd, Int32 lModuleHandle, Int32 lIconID, Int32 lUserLicenseRequire, Int32 lLocale);

    }

    /// <summary>
    /// Same GUID as the ComImport declaration in BeltaDexDialogLib, so both name one COM interface.
    /// </summary>
    [Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IShowAboutDlgDispatch
    {
        [DispId(1)]
        void ShowAboutDlg2([In] Int64 lParentHwnd, [In] Int64 lModuleHandle, Int32 lIconID, Int32 lUserLicenseRequire, Int32 lLocale);

    }


        /// <summary>
        /// Ordinals start at 0 and are the lIndex values for IBeltaDexSetString.SetString;
        /// reordering changes which string is set.
        /// </summary>
        public enum eBeltaDexInfoType
        {
            eSLAInfoAboutDlgTitle,
            eSLAInfoProgramName,
            eSLAInfoVersionNum,
            eSLAInfoProgramDescr,
            eSLAInfoCopyrightStr,
            eSLAInfoCopyrightCompany,
            eSLAInfoRegisteredTo,
            eSLAInfoProductsList,
            eSLAInfoSoftwareTitle
        }

    /// <summary>
    /// lUserLicenseRequire values of IShowAboutDlgDispatch.ShowAboutDlg2: show the user licence or not.
    /// </summary>
    public enum LICENSE
    {
        TRIAL = 2,
        USER = 3
    }

    [Guid("424ED810-EE03-4BC1-8058-E882B1C6E330")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)128)]
    public interface IBeltaDexAddInfo
    {
        /// <summary>
        /// Sets the extra information text together with its button and caption.
        /// </summary>
        void SetAddInfo(String bstrAddInfo, String bstrButton, String bstrCaption);

    }

    [Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)128)]
    public interface IBeltaDexSetString
    {
        void SetString([In] Int32 lIndex, [In][MarshalAs(UnmanagedType.BStr)] String bstrString);

    }

}
