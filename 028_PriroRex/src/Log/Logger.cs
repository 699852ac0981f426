/*
 * Wraps two trace sources. DataFlowSrc takes Information events from LogText and writes them to
 * the file chosen by CreateNewLogFile. DevSrc takes error events from the exception methods and
 * from a failed log-file switch.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace PriroRex.Log
{
    public class Logger
    {
        public TraceSource DataFlowSrc
        {
            get;
            private set;
        }

        public TraceSource DevSrc
        {
            get;
            private set;
        }

        public Logger()
        {
            //init TraceSources
            DevSrc = new TraceSource("DevSrc");
            DataFlowSrc = new TraceSource("DataFlow", SourceLevels.Information);
            // Removing the default listener keeps data-flow events out of debugger output until
            // CreateNewLogFile adds a file listener.
            DataFlowSrc.Listeners.Remove("Default");
        }

        public void CreateNewLogFile(string fileName)
        {
            try
            {
                // Old listeners are flushed and closed before removal, so their files are
                // released.
                foreach (var listener in DataFlowSrc.Listeners)
                {
                    var l = listener as TraceListener;
                    if (l != null)
                    {
                        l.Flush();
                        l.Close();
                    }
                }
                DataFlowSrc.Listeners.Clear();
                DataFlowSrc.Listeners.Add(new CustomTextListener(fileName));
            }
            catch (Exception ex)
            {
                // If the new listener fails after the Clear, DataFlowSrc is left with no listeners
                // and LogText writes nowhere.
                DevSrc.TraceEvent(TraceEventType.Error, 1, "Unable to create new log file. {0}", ex.ToString());
            }
        }

        public void LogText(string text)
        {
            DataFlowSrc.TraceEvent(TraceEventType.Information, 1, text);
        }

        public void LogException(Exception ex, string format, params object[] args)
        {
            if (ex!=null)
            {
                StringBuilder sb = new StringBuilder();
                // The formatted text is followed directly by the exception text with no separator.
                // A null exception logs nothing.
                sb.AppendFormat(format, args);
                sb.Append(ex.ToString());
                DevSrc.TraceEvent(TraceEventType.Error, 5, sb.ToString());
            }
        }

        public void LogException(Exception ex)
        {
            if (ex!=null)
            {
                DevSrc.TraceEvent(TraceEventType.Error, 5, string.Format("Exception: {0}", ex.ToString()));
            }
        }
    }
}
