// Stand-in for SLCommonWork.ConnectionThread (in-house library, not in the repository, not served): one
// background thread per connection. Calls are queued and run on that thread in order; the thread connects
// through Connect() before a call and, when a call leaves the connection's LastError set, disconnects and
// tries again a second later. A call's completion and ConnectionChanged run on the thread that made the
// ConnectionThread (the UI thread, through its SynchronizationContext), or on the worker when it has none.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SLCommonWork.ComWrappers;

namespace SLCommonWork
{
    public abstract class ConnectionThread
    {
        private class Request
        {
            public string Name;
            public Action Work, Done;
        }

        private const int RetryMs = 1000;
        private readonly string _name;
        private readonly ThreadPriority _priority;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly object _lock = new object();
        private readonly List<Request> _queue = new List<Request>();
        private readonly ManualResetEvent _exit = new ManualResetEvent(false);
        private Thread _thread;
        private IErrInfo _link;
        private bool _reported;

        public Action ConnectionChanged;

        protected ConnectionThread(string name, ThreadPriority priority)
        {
            _name = name;
            _priority = priority;
        }

        /// <summary>Calls are taken only while Active.</summary>
        public bool Active { get; set; }
        public bool Connected { get; private set; }
        public string ErrorText { get; private set; }

        protected abstract IErrInfo Connect();
        protected abstract void Disconnect();

        /// <summary>Queues work for the connection thread; done follows it when the call went through.
        /// With single set, a call of that name already waiting or running makes this one a no-op.</summary>
        public void Call(string name, Action work, Action done, bool single)
        {
            lock (_lock)
            {
                if (!Active || _exit.WaitOne(0) || (single && _queue.Exists(r => r.Name == name)))
                    return;
                _queue.Add(new Request { Name = name, Work = work, Done = done });
                if (_thread == null)
                {
                    _thread = new Thread(Run) { Name = _name, Priority = _priority, IsBackground = true };
                    _thread.Start();
                }
                Monitor.Pulse(_lock);
            }
        }

        /// <summary>Stops the thread, which disconnects; waits for it a short while.</summary>
        public void Exit()
        {
            Thread thread;
            lock (_lock)
            {
                _exit.Set();
                Monitor.Pulse(_lock);
                thread = _thread;
            }
            if (thread != null)
                thread.Join(2000);
        }

        private void Run()
        {
            while (true)
            {
                Request request;
                lock (_lock)
                {
                    while (_queue.Count == 0 && !_exit.WaitOne(0))
                        Monitor.Wait(_lock);
                    if (_exit.WaitOne(0))
                        break;
                    request = _queue[0];
                }
                if (_link == null)
                {
                    IErrInfo link = Connect();
                    if (!link.Valid)
                    {
                        Fail(link.ErrorText);
                        continue;
                    }
                    _link = link;
                }
                string error = null;
                try
                {
                    request.Work();
                }
                catch (Exception e)
                {
                    error = request.Name + ": " + e.Message;
                }
                lock (_lock)
                    _queue.Remove(request);
                if (error != null || _link.LastError)
                {
                    error = error ?? _link.ErrorText;
                    Disconnect();
                    _link = null;
                    Fail(error);
                    continue;
                }
                Report(true, null);
                Post(request.Done);
            }
            if (_link != null)
                Disconnect();
        }

        private void Fail(string error)
        {
            Trace.WriteLine(_name + ": " + error);
            Report(false, error);
            _exit.WaitOne(RetryMs);
        }

        /// <summary>ConnectionChanged is raised on a change of Connected, and on the first outcome.</summary>
        private void Report(bool connected, string error)
        {
            if (_reported && connected == Connected)
                return;
            _reported = true;
            ErrorText = error;
            Connected = connected;
            Post(ConnectionChanged);
        }

        private void Post(Action action)
        {
            if (action == null)
                return;
            if (_context != null)
                _context.Post(_ => action(), null);
            else
                action();
        }
    }
}
