// Stand-in for SLAppWork (in-house library, not in the repository, not served): program information,
// server-side path splitting (paths may use '\' or '/') and the UI-thread timer.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Threading;

namespace SLAppWork
{
    public static class AppInfo
    {
        private static Assembly Program
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly; }
        }

        public static string ShortTitle
        {
            get { return Program.GetName().Name; }
        }

        public static string DefaultTitle
        {
            get
            {
                var title = Program.GetCustomAttribute<AssemblyTitleAttribute>();
                return title == null || title.Title.Length == 0 ? ShortTitle : title.Title;
            }
        }

        public static string MachineName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>Where the program's settings are kept.</summary>
        public static string DataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ShortTitle); }
        }

        /// <summary>Whether several copies of the program may run; with many allowed there is nothing to check.</summary>
        public static void StartMany(bool many, bool perUser)
        {
            AllowMany = many;
        }

        public static bool AllowMany { get; private set; }
    }

    public class PathInfo
    {
        private static readonly char[] Separators = { '\\', '/' };

        public readonly string Directory, FileName;

        public PathInfo(string path)
        {
            if (path == null)
                return;
            int i = path.LastIndexOfAny(Separators);
            Directory = i < 0 ? null : i == 0 ? path.Substring(0, 1) : path.Substring(0, i);
            FileName = path.Substring(i + 1);
        }

        /// <summary>Makes path its parent folder; false when it has none (a root or a bare name).</summary>
        public static bool MakeParentDirectory(ref string path)
        {
            if (path == null)
                return false;
            string trimmed = path.TrimEnd(Separators);
            int i = trimmed.LastIndexOfAny(Separators);
            if (i < 0)
                return false;
            path = i == 0 ? trimmed.Substring(0, 1) : trimmed.Substring(0, i);
            return true;
        }
    }

    /// <summary>Runs actions on the UI thread's dispatcher.</summary>
    public static class AppTimer
    {
        public static DispatcherTimer DoForever(Action action, double seconds)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            timer.Tick += (s, e) => action();
            timer.Start();
            return timer;
        }

        /// <summary>Once, after what the dispatcher has queued now.</summary>
        public static void DoOnce(Action action)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }
    }
}

namespace Common
{
    public static class Trace
    {
        public static void WriteLine(string text)
        {
            System.Diagnostics.Trace.WriteLine(text);
        }
    }
}
