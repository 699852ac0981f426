// Stand-in for SLCommonWork (in-house library, not in the repository, not served): the common start and
// the program log. SLLogFace appends lines to <application data>/<program>/Logs/<program>_<date>.log.
using System;
using System.Diagnostics;
using System.IO;

namespace SLCommonWork
{
    public static class CommonWork
    {
        /// <summary>Nothing here needs starting ahead: the log opens at SLLogFace.Init.</summary>
        public static void Start()
        {
        }
    }

    public class SLLogFace
    {
        public static readonly SLLogFace Instance = new SLLogFace();
        private readonly object _lock = new object();
        private string _folder, _name;

        public void Init(string program)
        {
            _name = program;
            _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), program, "Logs");
        }

        /// <summary>One line: time, category, source, text (several lines of text stay in one line).</summary>
        public void Log(string category, string source, string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + category + "\t" + source + "\t"
                + (text ?? "").Replace("\r", "").Replace("\n", " | ");
            Trace.WriteLine(line);
            if (_folder == null)
                return;
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(_folder);
                    File.AppendAllText(Path.Combine(_folder, _name + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("SLLogFace: " + e.Message);
                }
            }
        }
    }
}
