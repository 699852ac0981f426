using System;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;

namespace SLSportTitler
{
    /// <summary>
    /// The titler's log, which it hands its plugins: each line goes to the console and to 031's
    /// LogWriter (a file in the LogPath folder of the titler's registry key, when that is set).
    /// </summary>
    class Logger : ILogger
    {
        readonly LogWriter _writer;

        public Logger(LogWriter writer)
        {
            _writer = writer;
        }

        public void LogText(string text)
        {
            Console.Error.WriteLine(text);
            _writer.Log(text);
        }

        public void LogException(Exception ex, string format, params object[] args)
        {
            LogText(string.Format(format, args) + ": " + ex);
        }

        public void LogException(Exception ex)
        {
            LogText(ex.ToString());
        }
    }
}
