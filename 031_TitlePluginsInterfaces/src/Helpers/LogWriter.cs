using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace TitlePluginsInterfaces.Helpers
{
    /// <summary>
    /// Asynchronous log writer, one per title. Create returns a shared instance for each title from
    /// a static registry and counts its users. Close lowers the count, and when it reaches zero it
    /// removes the instance and stops its thread. Each instance has a background thread that opens
    /// a timestamped file in a folder read from a per-user registry value. Log only queues
    /// messages, and the thread takes the queue, writes each line and echoes it to Trace. If the
    /// registry value or the file is not available, the thread deactivates the logger and Log stops
    /// queuing.
    /// </summary>
    public class LogWriter
    {
        static private readonly Object _locker = new Object();
        static private List<LogWriter> _loggers = new List<LogWriter>();

        /// <summary>
        /// While this many messages are waiting, new ones are dropped rather than blocked, until
        /// the worker empties the queue.
        /// </summary>
        private const int c_MessageLimit = 1000;

        private int _ID;
        private string _title;
        private int _use_cnt;
        private Thread _worker;
        private StreamWriter _writer;

        /// <summary>
        /// Cleared by Close or by the worker when no file opens, and read by Log and by the worker;
        /// volatile makes the change visible across those threads.
        /// </summary>
        private volatile bool _active = true;
        private List<Pair<DateTime, string>> _messages = new List<Pair<DateTime, string>>();

        static private int _global_index = 0;

        public static LogWriter Create(string title)
        {
            lock (_locker)
            {
                LogWriter logger = _loggers.Find((LogWriter iter) => { return iter._title == title; });
                if (logger == null)
                {
                    logger = new LogWriter(title);
                    _loggers.Add(logger);
                }

                // Counted on every Create, including the first, so each Create needs a matching
                // Close before the worker stops.
                logger._use_cnt++;
                return logger;
            }
        }

        private LogWriter(string title)
        {
            // The static counter is safe to increment here only because the constructor is called
            // from Create inside the _locker lock.
            _ID = ++_global_index;

            _title = title;

            _worker = new Thread(new ThreadStart(WorkLoop));
            _worker.Start();
        }

        public void Close()
        {
            bool stop_worker = false;
            lock(_locker)
            {
                if (--_use_cnt <= 0)
                {
                    _loggers.Remove(this);
                    stop_worker = true;
                }
            }
            if(stop_worker)
            {
                // Set outside _locker, after the instance has left the registry, so a later Create
                // for the same title builds a new logger.
                _active = false;
                lock(_messages)
                {
                    _messages.Clear();
                }
                // Gives the worker, which sleeps 33 ms between empty polls, time to see _active is
                // false and close the file.
                Thread.Sleep(50);
            }
        }

        public void Log(string message)
        {
            if (!_active)
                return;
            lock(_messages)
            {
                if (_messages.Count < c_MessageLimit)
                {
                    // The timestamp is taken when the message is queued, not when it is written.
                    _messages.Add(new Pair<DateTime, string>() { First = DateTime.Now, Second = message });
                }
            }
        }

        private void WorkLoop()
        {
            List<Pair<DateTime, string>> workMessages;
            try
            {
                RegistryKey software = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\SLSportTitler");
                if (software != null)
                {
                    object logPathObj = software.GetValue("LogPath");
                    if (logPathObj != null)
                    {
                        DateTime now = DateTime.Now;
                        // The file name is the LogPath folder, a backslash, the title, an
                        // underscore and the start time to the second, with a .log extension.
                        string fileName = string.Format(@"{0}\{1}_{2:yyyy-MM-dd_HH-mm-ss}.log", logPathObj, _title, now);

                        _writer = File.AppendText(fileName);
                    }
                }
            }
            catch
            {
                _writer = null;
            }
            // Without a file the logger turns itself off, so Log calls return at once instead of
            // filling the queue.
            if (_writer == null)
            {
                _active = false;
                return;
            }

            workMessages = null;
            while (_active)
            {
                lock(_messages)
                {
                    if (_messages.Count > 0)
                    {
                        // The whole list is swapped for a new one under the lock, so file writes
                        // happen outside it and callers of Log never wait on I/O.
                        workMessages = _messages;
                        _messages = new List<Pair<DateTime, string>>();
                    }
                }
                if (workMessages != null)
                {
                    for (int idx = 0; idx < workMessages.Count; ++idx)
                    {
                        // Checked for each message, so a Close arriving mid-batch stops the
                        // remaining writes.
                        if (_active)
                        {
                            _writer.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}", workMessages[idx].First, workMessages[idx].Second));
                            System.Diagnostics.Trace.WriteLine(string.Format("WriteLog[{0}/{1}] : {2}", _title, _ID, workMessages[idx].Second));
                        }
                    }
                    workMessages = null;
                }
                else
                    Thread.Sleep(33);
            }
            _writer.Close();
            _writer = null;
        }
    }
}
