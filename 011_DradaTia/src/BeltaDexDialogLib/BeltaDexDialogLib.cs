/*
 * Declares COM interop types: a dual interface, callable through IDispatch, whose single method
 * has dispatch ID 1; an IUnknown-only interface taking an integer index and a string; and an enum
 * whose members number from 0 in the order they are declared.
 */
using System;
using System.Runtime.InteropServices;


namespace BeltaDexDialogLib
{
    [ComImport, Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IShowAboutDlgDispatch
    {
        [DispId(1)]
        void ShowAboutDlg2(long lParentHwnd, long lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale);
    }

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
    };

    [ComImport, Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBeltaDexSetString
    {
        void SetString(int lIndex, string bstrString);
    }
}
