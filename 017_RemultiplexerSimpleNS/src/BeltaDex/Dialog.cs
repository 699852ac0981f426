#pragma warning disable 1591
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using BeltaDexDialogLib;

namespace BeltaDex
{
    /// <summary>
    /// This class implements C# wrapper for BeltaDexDlg C++ class which has COM interface.
    /// </summary>
    public class Dialog : IDisposable
    {
        /// <summary>
        /// Create an interface to show the about dialog.
        /// </summary>
        public Dialog()
        {
            // If the COM class is not registered or cannot be created, the error is swallowed and
            // _aboutObj stays null. Show then returns false and SetAddInfo does nothing.
            try
            {
                _aboutObj = new ShowAboutDlg();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The finalizer still releases the COM object, because Dispose(bool) releases it whatever
        /// the disposing flag is.
        /// </summary>
        ~Dialog()
        {
            Dispose(false);
        }

        /// <summary>
        /// Customize the caption of the about dialog also.
        /// If not set, a default message is used.
        /// </summary>
        public string AboutDlgTitle { get; set; }
        /// <summary>
        /// Set the program name of the parent executable.
        /// If not set, a default message is used.
        /// </summary>
        public string ProgramName { get; set; }
        /// <summary>
        /// Set the version number of the parent executable.
        /// If not set, a default message is used.
        /// </summary>
        public string VersionNum { get; set; }
        /// <summary>
        /// Set the program description of the parent executable.
        /// If not set, a default message is used.
        /// </summary>
        public string ProgramDescr { get; set; }
        /// <summary>
        /// Set the copyright description of the parent executable.
        /// If not set, a default message is used.
        /// </summary>
        public string CopyrightStr { get; set; }
        /// <summary>
        /// Set the copyright company string of the parent executable.
        /// If not set, a default message is used.
        /// </summary>
        public string CopyrightCompany { get; set; }

        /// <summary>
        /// Shows About Dialog.
        /// </summary>
        public bool Show(nint owner, bool showUserLicense)
        {
            IntPtr hInstance = IntPtr.Zero;
            try
            {
                // The as cast yields null both when creation failed and when the object lacks this
                // interface. Either way nothing is shown.
                BeltaDexDialogLib.IShowAboutDlgDispatch showAboutDlg = _aboutObj as BeltaDexDialogLib.IShowAboutDlgDispatch;
                if (showAboutDlg == null)
                {
                    return false;
                }

                // This interface is optional. Without it the dialog shows with its own default
                // strings.
                BeltaDexDialogLib.IBeltaDexSetString pAboutSetString = _aboutObj as BeltaDexDialogLib.IBeltaDexSetString;
                if (pAboutSetString != null)
                {
                    // Null or empty properties are not sent, so the dialog's default text stays
                    // for that field.
                    if (!string.IsNullOrEmpty(AboutDlgTitle))
                    {
                        pAboutSetString.SetString((int)eBeltaDexInfoType.eSLAInfoAboutDlgTitle, AboutDlgTitle);
                    }

                    if (!string.IsNullOrEmpty(ProgramName))
                    {
                        pAboutSetString.SetString((int)eBeltaDexInfoType.eSLAInfoProgramName, ProgramName);
                    }

                    if (!string.IsNullOrEmpty(VersionNum))
                    {
                        pAboutSetString.SetString((int)eBeltaDexInfoType.eSLAInfoVersionNum, VersionNum);
                    }

                    if (!string.IsNullOrEmpty(ProgramDescr))
                    {
                        pAboutSetString.SetString((int)eBeltaDexInfoType.eSLAInfoProgramDescr, ProgramDescr);
                    }

                    if (!string.IsNullOrEmpty(CopyrightStr))
                    {
                        pAboutSetString.SetString((int)eBeltaDexInfoType.eSLAInfoCopyrightStr, CopyrightStr);
                    }

                    if (!string.IsNullOrEmpty(CopyrightCompany))
                    {
                        pAboutSetString.SetString((int)eBeltaDexInfoType.eSLAInfoCopyrightCompany, CopyrightCompany);
                    }
                }

                // Get hinstance of owner. Use StackFrame to get a type from the same
                // assembly that the caller is using.
                StackFrame stackFrame = new StackFrame(1);
                // Frame 1 is the method that called Show. The instance handle therefore belongs to
                // the caller's module rather than to this assembly.
                hInstance = Marshal.GetHINSTANCE(stackFrame.GetMethod().DeclaringType.Module);
                // Show the About Dialog.
                showAboutDlg.ShowAboutDlg2(
                    (long)(IntPtr)GetTopLevelWindow(owner),
                    (long)hInstance,
                    32512,
                    showUserLicense ? (int)LICENSE.USER : (int)LICENSE.TRIAL,
                    System.Threading.Thread.CurrentThread.CurrentUICulture.LCID
                    );
            }
            catch
            {
                // Any COM or interop failure is reported as false instead of being thrown to the
                // caller.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets additional information that needs to be collected.
        /// </summary>
        public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
        {
            // This does nothing when the object is missing or does not implement the add-info
            // interface.
            IBeltaDexAddInfo pAboutAddInfo = _aboutObj as IBeltaDexAddInfo;
            if (pAboutAddInfo != null)
            {
                pAboutAddInfo.SetAddInfo(bstrAddInfo, bstrButton, bstrCaption);
            }
        }

        private nint GetTopLevelWindow(nint wnd)
        {
            return wnd;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the AboutDlg.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Resources are already released here, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and managed resources used by the AboutDlg.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls harmless: ReleaseComObject runs at most
            // once.
            if (!disposed)
            {
                if (_aboutObj != null)
                {
                    if (Marshal.IsComObject(_aboutObj))
                        Marshal.ReleaseComObject(_aboutObj);
                    _aboutObj = null;
                }

                // Note disposing has been done.
                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Reference to the COM object.
        /// </summary>
        private Object _aboutObj;
        private bool disposed;

        /// <summary>
        /// Class constants
        /// </summary>
        private static readonly Guid CLSID = new Guid("92B01CAD-E832-4516-AE94-EB0BD965EDB6");
    }

    #region Win32 Declarations
#pragma warning restore 1591
    #endregion
}
