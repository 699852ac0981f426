// Stand-in for the about-box COM server (coclass ShowAboutDlg, CLSID 92B01CAD-E832-4516-AE94-EB0BD965EDB6),
// which can't be had here: a plain managed class that shows the strings it was given in a message box.
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace BeltaDexDialogLib
{
    public class ShowAboutDlg : IShowAboutDlgDispatch, IBeltaDexSetString
    {
        private readonly string[] _strings = new string[Enum.GetValues(typeof(eBeltaDexInfoType)).Length];

        /// <summary>Sets one line of the box; lIndex is an eBeltaDexInfoType value.</summary>
        public void SetString(int lIndex, string bstrString)
        {
            if (lIndex < 0 || lIndex >= _strings.Length)
                throw new ArgumentOutOfRangeException(nameof(lIndex));
            _strings[lIndex] = bstrString;
        }

        /// <summary>Shows the box modally; lines not set fall back to the calling program's assembly.</summary>
        public void ShowAboutDlg2(long lParentHwnd, long lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale)
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            string name = Get(eBeltaDexInfoType.eSLAInfoProgramName)
                ?? program.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? program.GetName().Name;
            StringBuilder text = new StringBuilder(name);
            text.AppendLine().Append("Version ")
                .Append(Get(eBeltaDexInfoType.eSLAInfoVersionNum) ?? program.GetName().Version.ToString());
            for (eBeltaDexInfoType line = eBeltaDexInfoType.eSLAInfoProgramDescr; line < (eBeltaDexInfoType)_strings.Length; line++)
            {
                if (Get(line) != null)
                    text.AppendLine().Append(Get(line));
            }
            IWin32Window owner = lParentHwnd != 0 ? Control.FromHandle(new IntPtr(lParentHwnd)) : null;
            MessageBox.Show(owner, text.ToString(), Get(eBeltaDexInfoType.eSLAInfoAboutDlgTitle) ?? "About " + name,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private string Get(eBeltaDexInfoType line)
        {
            string s = _strings[(int)line];
            return string.IsNullOrEmpty(s) ? null : s;
        }
    }
}
