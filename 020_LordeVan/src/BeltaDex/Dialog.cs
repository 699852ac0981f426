using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

namespace BeltaDex
{
    // Summary:
    //     Provides a graphical interface to display program name, version, copyright, and
    //     product details.
    public class Dialog : IDisposable
    {
        /// <summary>
        /// If the COM class cannot be created, the exception is swallowed and _aboutObj stays null,
        /// so Show returns false and SetAddInfo does nothing.
        /// </summary>
        public Dialog()
        {
            try
            {
                _aboutObj = Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID));
            }
            catch { }
        }

        /// <summary>
        /// Runs the release path with disposing false; Dispose suppresses finalization, so this
        /// runs only when Dispose was never called.
        /// </summary>
        ~Dialog()
        {
            Dispose(false);
        }
        // Summary:
        //     Gets or sets the title of the Dialog.
        //
        // Returns:
        //     The title of the Dialog.
        public String AboutDlgTitle { get; set; }
        //
        // Summary:
        //     Gets or sets the name of the program for the headline of the Dialog.
        //
        // Returns:
        //     The name of the program for the headline of the Dialog.
        public String ProgramName { get; set; }
        //
        // Summary:
        //     Gets or sets the version number of the program.
        //
        // Returns:
        //     The version number of the program.
        public String VersionNum { get; set; }
        //
        // Summary:
        //     Gets or sets the first line of the text displayed on the Dialog.
        //
        // Returns:
        //     The first line of the text displayed on the Dialog.
        public String ProgramDescr { get; set; }
        //
        // Summary:
        //     Gets or sets the second line of the text displayed on the Dialog.
        //
        // Returns:
        //     The second line of the text displayed on the Dialog.
        public String CopyrightStr { get; set; }
        //
        // Summary:
        //     Gets or sets the third line of the text displayed on the Dialog.
        //
        // Returns:
        //     The third line of the text displayed on the Dialog.
        public String CopyrightCompany { get; set; }

        //
        // Summary:
        //     Shows the Dialog modally with the specified owner window.
        //
        // Parameters:
        //   owner:
        //     The handle window that owns the Dialog.
        //
        // Returns:
        //     true if successful, otherwise false.
        public Boolean Show(IntPtr owner, Boolean showUserLicense)
        {
            // Any failure in the COM calls is caught and reported as false instead of being thrown
            // to the caller.
            try
            {
                // The dispatch interface is required; without it nothing is shown.
                IShowAboutDlgDispatch _aboutDlg = _aboutObj as IShowAboutDlgDispatch;
                if (_aboutDlg == null)
                    return false;

                // The string interface is optional; when it is missing the dialog shows its own
                // texts.
                IBeltaDexSetString _setString = _aboutObj as IBeltaDexSetString;
                if (_setString != null)
                {
                    // Null or empty properties are skipped so the dialog keeps its built-in text
                    // for that slot instead of a blank.
                    if (!string.IsNullOrEmpty(AboutDlgTitle))
                        _setString.SetString((int)IBeltaDexSetString.Strings.SHOWABT_DLG_TITLE, AboutDlgTitle);
                    if (!string.IsNullOrEmpty(ProgramName))
                        _setString.SetString((int)IBeltaDexSetString.Strings.PROGRAM_NAME, ProgramName);
                    if (!string.IsNullOrEmpty(VersionNum))
                        _setString.SetString((int)IBeltaDexSetString.Strings.VERSION_NUM, VersionNum);
                    if (!string.IsNullOrEmpty(ProgramDescr))
                        _setString.SetString((int)IBeltaDexSetString.Strings.PROGRAM_DESCRIPTION, ProgramDescr);
                    if (!string.IsNullOrEmpty(CopyrightStr))
                        _setString.SetString((int)IBeltaDexSetString.Strings.COPYRIGHT_STRING, CopyrightStr);
                    if (!string.IsNullOrEmpty(CopyrightCompany))
                        _setString.SetString((int)IBeltaDexSetString.Strings.COPYRIGHT_COMPANY, CopyrightCompany);
                }

                IntPtr hInst = Marshal.GetHINSTANCE(this.GetType().Module);

                // Handles are widened with ToInt64 so one signature carries them in both 32-bit
                // and 64-bit processes. The current UI culture's LCID is passed along.
                _aboutDlg.ShowAboutDlg2(GetTopLevelWindow(owner).ToInt64(), 
                    hInst.ToInt64(), 32512, 
                    showUserLicense ? (Int32)EBeltaDex.ABOUT_COMMAND.SHOWLICENSE : (Int32)EBeltaDex.ABOUT_COMMAND.HIDELICENSE, 
                    System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
            }
            catch { 
                return false; 
            }

            // True only means the call returned without an exception.
            return true;
        }

        //
        // Summary:
        //     Provides additional details for the third line display area of the Dialog.
        //
        // Parameters:
        //   bstrAddInfo:
        //     The information that will be displayed at the third line of the Dialog.
        //
        //   bstrButton:
        //     The text on the button that will be added on the button of the Dialog.
        //
        //   bstrCaption:
        //     The text that would be displayed when the added button on the Dialog is clicked.
        public void SetAddInfo(String bstrAddInfo, String bstrButton, String bstrCaption)
        {
            // Does nothing when the object is null or lacks the interface.
            IBeltaDexAddInfo _additionalInfo = _aboutObj as IBeltaDexAddInfo;
            if (_additionalInfo != null)
                _additionalInfo.SetAddInfo(bstrAddInfo, bstrButton, bstrCaption);
        }

        private static readonly Guid CLSID = new Guid("92B01CAD-E832-4516-AE94-EB0BD965EDB6");
        
        private IntPtr GetTopLevelWindow(IntPtr wnd)
        {
            return wnd;
        }

        private Object _aboutObj = null;

        #region IDisposable Members

        private Boolean disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls harmless. After release the field is null, so a
        /// later Show returns false and SetAddInfo does nothing.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!this.disposed)
            {
                if (_aboutObj != null)
                {
                    Marshal.ReleaseComObject(_aboutObj);
                    _aboutObj = null;
                }
                this.disposed = true;
            }
        }
        #endregion
    }
}
