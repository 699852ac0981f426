// Stand-in for the SLGraphScheduler service (not in the repository). Keeps sessions, the one server
// ("localhost"), its splicer settings (ServerData.xml), graphs, tasks and schedules in memory, and
// answers the XML requests 016_SLGraphClient sends. Graph and component requests go to one place,
// GraphHandler. 026's SLGraphWrapper service (ISLGraphWrapper, reached over net.tcp at the address
// given, 026's own start) lists the licences, devices, encoder types and presets, holds the graphs
// being configured, and runs the graphs whose task's schedule is active (applied whenever a request
// or a session's keep-alive comes in).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using SLGraphWrapper;

namespace SLGraphScheduler
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SchedulerService : ISLGraphScheduler
    {
        public const string ServerName = "localhost";

        class Task { public string Name; public List<string> Graphs = new List<string>(); public Dictionary<string, List<string>> Dependencies = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase); }
        class TimeDesc { public DateTime Start, Stop; public bool Daily; public DayOfWeek? Day; }
        class Entry { public string Id, Task; public DateTime Start, Stop; public bool Daily; public List<TimeDesc> Times = new List<TimeDesc>(); }

        readonly object _lock = new object();
        readonly string _address;
        readonly string _wrapperAddress;
        ISLGraphWrapper _wrapper;
        readonly Dictionary<Guid, DateTime> _sessions = new Dictionary<Guid, DateTime>();
        readonly List<Task> _tasks = new List<Task>();
        readonly List<Entry> _schedule = new List<Entry>();
        readonly XmlDocument _data = new XmlDocument();
        internal readonly GraphStore Graphs;
        /// <summary>The scheduler's own session with the wrapper: the graphs it runs belong to it.</summary>
        internal readonly Guid Runner = Guid.NewGuid();

        /// <summary>
        /// Where Graph, InputDevice, Program (input program), Encoder, TitleEngine, Splicer, OutputDevice and
        /// OutputProgram requests are answered. The in-memory GraphStore by default.
        /// </summary>
        public IGraphRequestHandler GraphHandler { get; set; }

        /// <summary>address: the name the server is listed with; wrapperAddress: 026's service.</summary>
        public SchedulerService(string address, string wrapperAddress = Program.DefaultWrapperAddress)
        {
            _address = address;
            _wrapperAddress = wrapperAddress;
            using (Stream s = typeof(SchedulerService).Assembly.GetManifestResourceStream("SLGraphScheduler.ServerData.xml"))
                _data.Load(s);
            Graphs = new GraphStore(this);
            GraphHandler = Graphs;
        }

        /// <summary>
        /// Calls 026 over the one channel kept to it (Mono's net.tcp listener can lose connections
        /// made one after another). A channel that fails is made again once; each new channel first
        /// opens the scheduler's own session.
        /// </summary>
        internal T Wrapper<T>(Func<ISLGraphWrapper, T> call)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    if (_wrapper == null)
                    {
                        _wrapper = ChannelFactory<ISLGraphWrapper>.CreateChannel(new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 16 * 1024 * 1024 }, new EndpointAddress(_wrapperAddress));
                        _wrapper.OpenSession(Runner.ToString(), int.MaxValue);
                    }
                    return call(_wrapper);
                }
                catch (Exception e) when (e is CommunicationException || e is TimeoutException)
                {
                    Disconnect();
                    if (attempt > 0)
                        throw;
                }
            }
        }

        /// <summary>Closes the channel to 026 (with the service's host).</summary>
        internal void Disconnect()
        {
            if (_wrapper != null)
                ((ICommunicationObject)_wrapper).Abort();
            _wrapper = null;
        }

        #region Sessions

        public bool OpenSession(out Guid sessionId, int secondsToDeath)
        {
            lock (_lock)
            {
                Guid id = sessionId = Guid.NewGuid();
                _sessions[id] = DateTime.UtcNow.AddSeconds(secondsToDeath);
                return Wrapper(w => w.OpenSession(id.ToString(), secondsToDeath));
            }
        }

        public bool CloseSession(Guid sessionId)
        {
            lock (_lock)
            {
                Graphs.ReleaseSession(sessionId);
                Wrapper(w => w.CloseSession(sessionId.ToString()));
                return _sessions.Remove(sessionId);
            }
        }

        public bool UpdateSessionState(Guid sessionId, int secondsToDeath)
        {
            lock (_lock)
            {
                if (!IsAlive(sessionId))
                    return false;
                _sessions[sessionId] = DateTime.UtcNow.AddSeconds(secondsToDeath);
                Graphs.Sync();
                return Wrapper(w => w.UpdateSessionState(sessionId.ToString(), secondsToDeath));
            }
        }

        internal bool IsAlive(Guid sessionId)
        {
            DateTime death;
            return _sessions.TryGetValue(sessionId, out death) && death > DateTime.UtcNow;
        }

        #endregion

        public bool ProcessRequest(out string result, Guid sessionId, string obj, string request)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement res = (XmlElement)doc.AppendChild(doc.CreateElement("Result"));
            bool ok;
            lock (_lock)
            {
                try
                {
                    if (!IsAlive(sessionId))
                        throw new RequestException(2, "Session is not open.");
                    Graphs.Sync();
                    XmlDocument objDoc = new XmlDocument(), reqDoc = new XmlDocument();
                    objDoc.LoadXml(obj);
                    reqDoc.LoadXml(request);
                    XmlElement o = objDoc.DocumentElement, r = reqDoc.DocumentElement;
                    switch (o.Name)
                    {
                        case "GraphScheduler": ok = Scheduler(o, r, res); break;
                        case "Server": ok = Server(sessionId, o, r, res); break;
                        case "Task": ok = TaskRequest(o, r, res); break;
                        case "Schedule": ok = Schedule(r, res); break;
                        default: ok = GraphHandler.ProcessRequest(sessionId, o, r, res); break;
                    }
                }
                catch (RequestException e) { ok = Fail(res, e.Code, e.Message); }
                catch (Exception e) { ok = Fail(res, 1, e.Message); }
            }
            result = doc.OuterXml;
            return ok;
        }

        /// <summary>
        /// Sends a request to the wrapper as it is; its reply's attributes and elements go to res.
        /// A refusal throws with the wrapper's MessageCode and Details (or, where it gives none, the
        /// request it refused).
        /// </summary>
        internal XmlElement Forward(Guid session, string obj, string request, XmlElement res = null)
        {
            string text = null;
            bool ok = Wrapper(w => w.ProcessRequest(session.ToString(), obj, request, out text));
            XmlDocument d = new XmlDocument(), q = new XmlDocument();
            d.LoadXml(text);
            q.LoadXml(request);
            if (!ok)
                throw new RequestException(Convert.ToInt32(X.Get(d.DocumentElement, "MessageCode") ?? "1", CultureInfo.InvariantCulture),
                    X.Get(d.DocumentElement, "Details") ?? "The graph server refused " + X.Get(q.DocumentElement, "Request") + ".");
            foreach (XmlAttribute a in d.DocumentElement.Attributes.Cast<XmlAttribute>().ToList())
                X.Set(res ?? d.DocumentElement, a.Name, a.Value);
            foreach (XmlNode n in d.DocumentElement.ChildNodes.Cast<XmlNode>().ToList())
                res?.AppendChild(res.OwnerDocument.ImportNode(n, true));
            return d.DocumentElement;
        }

        internal static bool Fail(XmlElement res, int code, string details)
        {
            res.RemoveAll();
            X.Set(res, "MessageCode", code.ToString(CultureInfo.InvariantCulture));
            X.Set(res, "Details", details);
            return false;
        }

        static RequestException Invalid(XmlElement r) { return new RequestException(2, "Unknown request " + X.Get(r, "Request") + "."); }

        #region GraphScheduler requests

        bool Scheduler(XmlElement o, XmlElement r, XmlElement res)
        {
            switch (X.Get(r, "Request"))
            {
                case "ListServers":
                    X.Add(res, "Server", "Name", ServerName, "Address", _address);
                    return true;
                case "ListTasks":
                    foreach (Task t in _tasks)
                        TaskNode(res, t);
                    return true;
                case "CreateTask":
                    {
                        string name = X.Get(r, "Name");
                        if (string.IsNullOrEmpty(name) || FindTask(name) != null)
                            throw new RequestException(2, "Task " + name + " exists.");
                        Task t = new Task { Name = name };
                        _tasks.Add(t);
                        TaskNode(res, t);
                        return true;
                    }
                case "DeleteTask":
                    {
                        Task t = GetTask(X.Get(r, "Name"));
                        _tasks.Remove(t);
                        _schedule.RemoveAll(e => e.Task == t.Name);
                        return true;
                    }
            }
            throw Invalid(r);
        }

        void TaskNode(XmlElement res, Task t)
        {
            XmlElement n = X.Add(res, "Task", "Name", t.Name, "State", State(t, IsActive(t)));
            foreach (string g in t.Graphs)
                X.Add(n, "Graph", "Name", g, "Server", ServerName);
        }

        Task FindTask(string name) { return _tasks.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)); }

        Task GetTask(string name)
        {
            Task t = FindTask(name);
            if (t == null)
                throw new RequestException(2, "No task " + name + ".");
            return t;
        }

        #endregion

        #region Server requests

        bool Server(Guid session, XmlElement o, XmlElement r, XmlElement res)
        {
            switch (X.Get(r, "Request"))
            {
                case "ListLicences":
                case "ListInputDevices":
                case "ListOutputDevices":
                case "ListEncoders":
                case "GetEncoderConfig":
                case "GetEncoderPresetConfig":
                    Forward(session, o.OuterXml, r.OuterXml, res);
                    return true;
                case "ListSplicers":
                    X.Add(res, "Splicer", "Configuration", _data.DocumentElement["Splicer"].InnerXml);
                    return true;
                default:
                    return Graphs.ServerRequest(session, r, res);
            }
        }

        #endregion

        #region Task requests

        bool TaskRequest(XmlElement o, XmlElement r, XmlElement res)
        {
            Task t = GetTask(X.Get(o, "Task"));
            switch (X.Get(r, "Request"))
            {
                case "SetConfiguration":
                    {
                        string name = X.Get(r, "Name");
                        if (string.IsNullOrEmpty(name) || (FindTask(name) != null && FindTask(name) != t))
                            throw new RequestException(2, "Task " + name + " exists.");
                        foreach (Entry e in _schedule.Where(e => e.Task == t.Name))
                            e.Task = name;
                        t.Name = name;
                        return true;
                    }
                case "ListGraphs":
                    foreach (string g in t.Graphs)
                    {
                        XmlElement n = X.Add(res, "Graph", "Name", g, "Server", ServerName);
                        List<string> deps;
                        if (t.Dependencies.TryGetValue(g, out deps))
                            foreach (string d in deps)
                                X.Add(n, "Dependecy", "Graph", d, "Server", ServerName);
                    }
                    return true;
                case "AddGraph":
                    {
                        string g = Graphs.Get(X.Get(r, "Name")).Name;
                        if (TaskOf(g) != null)
                            throw new RequestException(2, "Graph " + g + " is in a task.");
                        t.Graphs.Add(g);
                        return true;
                    }
                case "RemoveGraph":
                    {
                        string g = t.Graphs.FirstOrDefault(x => string.Equals(x, X.Get(r, "Name"), StringComparison.OrdinalIgnoreCase));
                        if (g == null)
                            throw new RequestException(2, "Graph " + X.Get(r, "Name") + " is not in the task.");
                        t.Graphs.Remove(g);
                        t.Dependencies.Remove(g);
                        foreach (List<string> deps in t.Dependencies.Values)
                            deps.RemoveAll(d => string.Equals(d, g, StringComparison.OrdinalIgnoreCase));
                        return true;
                    }
                case "SetGraphDependencies":
                    {
                        string g = X.Get(r, "Graph");
                        List<string> deps = X.Children(r, "Dependecy").Select(d => X.Get(d, "Graph")).ToList();
                        if (!t.Graphs.Contains(g, StringComparer.OrdinalIgnoreCase) || deps.Any(d => !t.Graphs.Contains(d, StringComparer.OrdinalIgnoreCase)))
                            throw new RequestException(2, "Dependencies must be graphs of the task.");
                        t.Dependencies[g] = deps;
                        return true;
                    }
            }
            throw Invalid(r);
        }

        internal string TaskOf(string graph)
        {
            Task t = _tasks.FirstOrDefault(x => x.Graphs.Contains(graph, StringComparer.OrdinalIgnoreCase));
            return t == null ? null : t.Name;
        }

        internal void GraphRenamed(string oldName, string newName)
        {
            foreach (Task t in _tasks)
            {
                t.Graphs = t.Graphs.Select(g => string.Equals(g, oldName, StringComparison.OrdinalIgnoreCase) ? newName : g).ToList();
                t.Dependencies = t.Dependencies.ToDictionary(
                    p => string.Equals(p.Key, oldName, StringComparison.OrdinalIgnoreCase) ? newName : p.Key,
                    p => p.Value.Select(g => string.Equals(g, oldName, StringComparison.OrdinalIgnoreCase) ? newName : g).ToList(),
                    StringComparer.OrdinalIgnoreCase);
            }
        }

        internal void GraphDeleted(string name)
        {
            Task t = FindTask(TaskOf(name) ?? "");
            if (t != null)
            {
                t.Graphs.RemoveAll(g => string.Equals(g, name, StringComparison.OrdinalIgnoreCase));
                t.Dependencies.Remove(name);
            }
        }

        /// <summary>A task runs while one of its schedule entries covers the present moment.</summary>
        internal bool IsActive(string taskName)
        {
            Task t = taskName == null ? null : FindTask(taskName);
            return t != null && IsActive(t);
        }

        bool IsActive(Task t) { return _schedule.Where(e => e.Task == t.Name).Any(IsActive); }

        /// <summary>An active task is in error while one of its graphs failed to run.</summary>
        string State(Task t, bool active)
        {
            if (!active)
                return "Stopped";
            return t.Graphs.Any(g => Graphs.Find(g)?.Run == "Error") ? "Error" : "Running";
        }

        static bool IsActive(Entry e)
        {
            DateTime now = DateTime.Now;
            if (e.Times.Count > 0)
                return e.Times.Any(d => (d.Day == null || d.Day == now.DayOfWeek) && InDay(d.Start, d.Stop, now));
            if (e.Daily)
                return InDay(e.Start, e.Stop, now);
            return Local(e.Start) <= now && (e.Stop == DateTime.MinValue || now < Local(e.Stop)); // no stop time: runs until removed
        }

        static DateTime Local(DateTime t) { return t.Kind == DateTimeKind.Utc ? t.ToLocalTime() : t; }

        static bool InDay(DateTime start, DateTime stop, DateTime now)
        {
            TimeSpan a = Local(start).TimeOfDay, b = Local(stop).TimeOfDay, n = now.TimeOfDay;
            return a <= b ? a <= n && n < b : n >= a || n < b;
        }

        #endregion

        #region Schedule requests

        bool Schedule(XmlElement r, XmlElement res)
        {
            XmlElement n = X.Child(r, "Task");
            switch (X.Get(r, "Request"))
            {
                case "ListTasks":
                    foreach (Entry e in _schedule)
                    {
                        XmlElement t = X.Add(res, "Task", "Id", e.Id, "Task", e.Task, "State", State(FindTask(e.Task), IsActive(e)),
                            "StartTime", Bin(e.Start), "StopTime", Bin(e.Stop), "Daily", e.Daily ? "1" : "0");
                        foreach (TimeDesc d in e.Times)
                            X.Add(t, "TaskTimeDesc", "StartTime", Bin(d.Start), "StopTime", Bin(d.Stop), "DayOfWeek", d.Day == null ? null : d.Day.ToString());
                    }
                    return true;
                case "AddTask":
                    {
                        Entry e = new Entry { Id = Guid.NewGuid().ToString(), Task = GetTask(X.Get(n, "Task")).Name };
                        ReadTimes(e, n);
                        _schedule.Add(e);
                        X.Add(res, "Task", "Id", e.Id);
                        return true;
                    }
                case "ModifyTask":
                    ReadTimes(GetEntry(X.Get(n, "Id")), n);
                    return true;
                case "RemoveTask":
                    _schedule.Remove(GetEntry(X.Get(n, "Id")));
                    return true;
            }
            throw Invalid(r);
        }

        Entry GetEntry(string id)
        {
            Entry e = _schedule.FirstOrDefault(x => x.Id == id);
            if (e == null)
                throw new RequestException(2, "No schedule entry " + id + ".");
            return e;
        }

        static string Bin(DateTime t) { return t.ToBinary().ToString(CultureInfo.InvariantCulture); }

        static DateTime Time(XmlElement n, string name)
        {
            string v = X.Get(n, name);
            return v == null ? DateTime.MinValue : DateTime.FromBinary(Convert.ToInt64(v, CultureInfo.InvariantCulture));
        }

        static void ReadTimes(Entry e, XmlElement n)
        {
            e.Start = Time(n, "StartTime");
            e.Stop = Time(n, "StopTime");
            e.Daily = X.Get(n, "Daily") == "1";
            e.Times = X.Children(n, "TaskTimeDesc").Select(d => new TimeDesc
            {
                Start = Time(d, "StartTime"),
                Stop = Time(d, "StopTime"),
                Day = X.Get(d, "DayOfWeek") == null ? (DayOfWeek?)null : (DayOfWeek)Enum.Parse(typeof(DayOfWeek), X.Get(d, "DayOfWeek"))
            }).ToList();
        }

        #endregion
    }

    /// <summary>A request the service refuses: MessageCode and Details of the reply.</summary>
    public class RequestException : Exception
    {
        public int Code { get; }
        public RequestException(int code, string details) : base(details) { Code = code; }
    }

    /// <summary>Case-insensitive XML helpers, as 016 matches names.</summary>
    static class X
    {
        public static string Get(XmlElement e, string name)
        {
            if (e == null) return null;
            XmlAttribute a = e.Attributes.Cast<XmlAttribute>().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return a == null ? null : a.Value;
        }

        public static void Set(XmlElement e, string name, string value)
        {
            XmlAttribute a = e.Attributes.Cast<XmlAttribute>().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (value == null) { if (a != null) e.Attributes.Remove(a); return; }
            if (a == null) a = e.Attributes.Append(e.OwnerDocument.CreateAttribute(name));
            a.Value = value;
        }

        public static IEnumerable<XmlElement> Children(XmlElement e, string name)
        {
            return e.ChildNodes.OfType<XmlElement>().Where(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public static XmlElement Child(XmlElement e, string name) { return Children(e, name).FirstOrDefault(); }

        /// <summary>Appends an element with attribute name/value pairs (null values are left out).</summary>
        public static XmlElement Add(XmlElement parent, string name, params string[] attrs)
        {
            XmlElement e = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            for (int i = 0; i + 1 < attrs.Length; i += 2)
                Set(e, attrs[i], attrs[i + 1]);
            return e;
        }
    }
}
