/*
 * Declares an imported COM interface whose only method, with dispatch ID 1, passes two 64-bit
 * integers and three 32-bit integers to the COM object.
 */
namespace BeltaDexDialogLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
    public interface IShowAboutDlgDispatch
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void ShowAboutDlg2([In] long lParentHwnd, [In] long lModuleHandle, [In] int lIconID, [In] int lUserLicenseRequire, [In] int lLocale);
    }
}
