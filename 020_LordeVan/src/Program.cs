/*
 * Starts the application. It reads the command line for an optional "#N" instance number and a
 * template file, then picks a free instance slot from 1 to 9 by probing named mutexes. The
 * per-user registry key is narrowed to that slot, and the culture is read from the slot's key.
 * While a mutex for the slot is held, the main window runs; if the slot is already taken, the
 * running process's window is brought to the front instead. SLRegistryKey must be narrowed before
 * any form opens, since the forms store their layouts under it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.IO;

using Microsoft.Win32;

namespace LordeVan
{
    static class Program
    {
        /// <summary>
        /// Cached on the first read of SLDataPath; the directory check below still runs on every
        /// read.
        /// </summary>
        static string _SLDataPath;
        /// <summary>
        /// Holds the base key until Main appends the instance number; after that, every reader sees
        /// the per-instance key.
        /// </summary>
        static string _SLRegistryKey;

        public static int Instance { get; private set; }

        /// <summary>
        /// Функция возвращает основной каталог для хранения временных файлов
        /// </summary>
        public static string SLDataPath
        {
            get
            {
                if (_SLDataPath == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\PrivaDor-NSK\\SLCommon"))
                    {
                        string path = Application.CommonAppDataPath;
                        // Drops the last segment of the common application data path, so without a
                        // registry override the data folder is its parent directory.
                        path = Path.GetDirectoryName(path);
                        if (key != null)
                        {
                            // A DefaultDir value in the machine-wide key overrides the fallback;
                            // if that value is absent, GetValue returns the fallback path.
                            _SLDataPath = (string)key.GetValue("DefaultDir", path);
                        }
                        else
                        {
                            _SLDataPath = path;
                        }
                    }
                }
                DirectoryInfo directoryInfo = new DirectoryInfo(_SLDataPath);
                // Creates the folder if it is missing, on every call, so callers can write into
                // the returned path at once.
                if (!directoryInfo.Exists)
                    directoryInfo.Create();
                return _SLDataPath;
            }
        }

        /// <summary>
        /// Функция возвращает имя ключа в реестре
        /// </summary>
        public static string SLRegistryKey
        {
            get
            {
                if (_SLRegistryKey == null)
                {
                    // Trims the hive name and the last segment from the user registry path, so
                    // "HKEY_CURRENT_USER\A\B\C" becomes "A\B\C" and then "A\B", a path relative to
                    // the current-user hive.
                    string key = Application.UserAppDataRegistry.ToString();
                    key = key.Substring(key.IndexOf('\\') + 1);
                    key = key.Substring(0, key.LastIndexOf('\\'));
                    _SLRegistryKey = key;
                }
                return _SLRegistryKey;
            }
            private set { _SLRegistryKey = value; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            Instance = 1;
            bool forceInstance = false;
            string templateFileName = null;
            int instance = 1;

            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // An argument such as "#3" forces instance 3, and the first such argument that
                    // parses stops further "#" handling. An unparsable one like "#x" leaves
                    // instance at 1, and scanning continues.
                    if (!forceInstance && args[i][0] == '#')
                    {
                        if (!int.TryParse(args[i].Substring(1), out instance))
                        {
                            instance = 1;
                        }
                        else
                        {
                            forceInstance = true;
                        }
                    }
                    else if (string.IsNullOrEmpty(templateFileName) && new FileInfo(args[i]).Exists)
                    {
                        // Only the first argument naming an existing file is kept; it becomes the
                        // template passed to MainForm.
                        templateFileName = args[i];
                    }
                } 
            }
            if (!forceInstance)
            {
                instance = 1;
                // Probes the names "<product> 1" to "<product> 9" and stops at the first one no
                // other process holds; if all nine are taken, the loop ends with instance 10.
                for (; instance < 10; instance++)
                {
                    bool createNew_ = true;
                    using (System.Threading.Mutex mutex = new System.Threading.Mutex(true, Application.ProductName + " " + instance, out createNew_))
                    {
                        if (createNew_)
                        {
                            // The probe gives its mutex back, so the name is free again for the
                            // mutex held for the whole run below.
                            mutex.ReleaseMutex();
                            break;
                        }
                    }
                }
            }
            // Clamps out-of-range values to 1: a forced "#0" or "#15" becomes 1, and so does the
            // 10 left by a full probe, whose slot 1 is held and so leads to the foreground switch
            // below.
            Instance = 1 <= instance && instance < 10 ? instance : 1;

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SLRegistryKey))
            {
                // Removes every subkey of the base key whose name contains a dot, leaving the
                // numbered per-instance subkeys in place.
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    if (subKeyName.Contains("."))
                    {
                        key.DeleteSubKey(subKeyName);
                    }
                }
            }
            // Must follow the cleanup above, which works on the base key. From here on,
            // SLRegistryKey reads, for example, "A\B\2" for instance 2.
            SLRegistryKey += "\\" + Instance;

            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
                {
                    // A missing Language value yields "", which CreateSpecificCulture turns into
                    // the invariant culture. An unknown name throws, and the catch below applies
                    // the same invariant culture.
                    string cultureName = (string)key.GetValue("Language", "");
                    CultureInfo culture = CultureInfo.CreateSpecificCulture(cultureName);
                    Application.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
                }
            }
            catch
            {
                CultureInfo culture = CultureInfo.CreateSpecificCulture("");
                Application.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            }

            bool createdNew = true;
            // Owned for the whole of Application.Run, so a later process asking for the same slot
            // sees createdNew as false.
            using (System.Threading.Mutex mutex = new System.Threading.Mutex(true, Application.ProductName + " " + Instance, out createdNew))
            {
                if (createdNew)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm(templateFileName));
                }
                else
                {
                    System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
                    string processname = current.ProcessName;
                    int processid = current.Id;
                    foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(processname))
                    {
                        // Matches the other copy by process name and by a main window title
                        // containing "<product> #N", then activates that window.
                        if (process.Id != processid && process.MainWindowTitle.Contains(Application.ProductName + " #" + Instance))
                        {
                            NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                            break;
                        }
                    }
                }
            }
        }
    }
}
