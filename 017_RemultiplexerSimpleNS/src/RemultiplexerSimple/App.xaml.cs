/*
 * Starts the WPF application only if no existing window matches the requested instance. Main reads
 * an optional '#N' argument into the shared static index and flag, then walks the desktop's child
 * windows with EnumChildGetValue. With an index, the callback sets _bAlreadyExec when a title
 * contains 'Remultiplexer simple #N'. Without one, it only counts windows titled 'Remultiplexer
 * simple'. Main checks the flag after the walk to decide whether to run.
 */
using System;
using System.Windows;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using BeltaDexDialogLib;
using System.Security;

namespace RemultiplexerSimple
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Zero-based instance index taken from the '#N' argument, or a running count of matching
        /// titles when no index was given.
        /// </summary>
        public static int s_remuxerInd;
        public static bool s_bRemuxIndFound;

        public delegate int Callback(IntPtr hWnd, int lParam);
        /// <summary>
        /// Returning 1 tells EnumChildWindows to continue, so every child window is visited; titles
        /// longer than 255 characters are cut off by the buffer.
        /// </summary>
        public static int EnumChildGetValue(IntPtr hWnd, int lParam)
        {
            const int nChars = 256;
            StringBuilder Buff = new StringBuilder(nChars);
            string winText = string.Empty;
            UnsafeNativeMethods.GetWindowText(hWnd, Buff, nChars);
            winText = Buff.ToString().Trim();
            if (s_bRemuxIndFound)
            {
                // Adding one undoes the subtraction in Main: '#3' stores 2 and then matches
                // 'Remultiplexer simple #3'.
                if (winText.Contains(String.Format("Remultiplexer simple #{0}", s_remuxerInd + 1)))
                    _bAlreadyExec = true;
            }
            else if (winText.Contains("Remultiplexer simple"))
                ++s_remuxerInd;

            return 1;
        }

        [STAThread]
        private static void Main()
        {
            string[] cmds = Environment.GetCommandLineArgs();

            foreach(string arg in cmds)
            {

                int iOut = 0;
                if(arg.Length > 0 && arg[0] == '#')
                    if(int.TryParse(arg.Substring(1), out iOut))
                    {
                        // '#0' and negative numbers are kept unchanged, so '#0' ends up matching
                        // '#1'.
                        s_remuxerInd = iOut > 0 ? iOut - 1 : iOut;
                        s_bRemuxIndFound = true;
                        break;
                    }
         
            }

            Callback eChild = new Callback(EnumChildGetValue);



            IntPtr hDeskTop = UnsafeNativeMethods.GetDesktopWindow();

            if (hDeskTop != IntPtr.Zero)
            {
                UnsafeNativeMethods.EnumChildWindows(hDeskTop, eChild, 0);

                StringBuilder Buff = new StringBuilder(256);
                UnsafeNativeMethods.GetWindowText(hDeskTop, Buff, Buff.Capacity);
            }

            if (_bAlreadyExec == false)
            {

                App app = new App();
                app.InitializeComponent();
                try
                {
                    app.Run();
                }
                catch (Exception ex)
                {

                    // Any exception escaping Run is shown with the main window's title as the
                    // caption, or with an empty caption if no window was created.
                    MessageBox.Show(ex.Message, app.MainWindow != null ? app.MainWindow.Title : string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }


        }


        public static bool _bAlreadyExec;

        [SuppressUnmanagedCodeSecurity]
        internal static class UnsafeNativeMethods
        {
            [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            internal static extern int GetWindowText(IntPtr hWnd, [Out] StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [DllImport("User32.dll")]
            internal static extern bool EnumChildWindows(IntPtr hWndParent, Delegate lpEnumFunc, int lParam);

            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();
        }
    }
}
