/*
 * Declares an embedded COM interop interface, matched to the component's own interface by its GUID
 * through type equivalence, with one method called through dispatch id 1.
 */
namespace BeltaDexDialogLib
{
  using System;
  using System.Runtime.InteropServices;
  using System.Runtime.CompilerServices;
  
  
  [ComImport()]
  [TypeIdentifier()]
  [Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
  public interface IShowAboutDlgDispatch
  {
    
    /// <summary>
    /// The two handles go in as 64-bit long values and the other three arguments as 32-bit ints;
    /// all five are input-only.
    /// </summary>
    [DispId(1)]
    void ShowAboutDlg2(
              [In()] 
              long lParentHwnd, 
              [In()] 
              long lModuleHandle, 
              [In()] 
              int lIconID, 
              [In()] 
              int lUserLicenseRequire, 
              [In()] 
              int lLocale);
  }
}
