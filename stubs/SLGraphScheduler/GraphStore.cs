// Stand-in for the SLGraphScheduler service's graphs (not in the repository): graph configurations
// kept in memory as the XML 016_SLGraphClient reads (Graph > InputDevice > Program > Stream,
// TitleEngine, Encoder, Splicer, OutputDevice links; Graph > OutputDevice), with configuration
// sessions, transactions, CPU settings and the graph log. A graph being configured is loaded into
// 026's SLGraphWrapper, which answers its requests and those of its components, and the
// configuration it ends with is kept. A graph whose task's schedule is active is created in the
// wrapper to run (026 builds and starts it against the engine) and stopped and deleted there when
// the schedule ends; while it runs, its components' requests and CheckChanges are answered by the
// wrapper, its CPU settings and device lists from the graph as stored. A graph the wrapper refuses
// (code 4: no input device, no licence for a component, ...) stays in error, and so does its task,
// until then. Program lists, and component statistics of a graph neither configured nor running,
// are answered by the wrapper from the graph as stored, loaded there for the request (FromStored).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace SLGraphScheduler
{
    /// <summary>
    /// Answers requests addressed to a graph or one of its components (obj root Graph, InputDevice,
    /// Program (an input program), Encoder, TitleEngine, Splicer, OutputDevice or OutputProgram). Fills result,
    /// the reply's Result element; returns false after setting MessageCode and Details on it.
    /// </summary>
    public interface IGraphRequestHandler
    {
        bool ProcessRequest(Guid sessionId, XmlElement obj, XmlElement request, XmlElement result);
    }

    class Graph
    {
        public XmlDocument Doc = new XmlDocument();
        public XmlDocument Saved, Transaction;
        public Guid Holder = Guid.Empty;
        /// <summary>Whether 026's wrapper holds the graph for its configuration session (by Holder).</summary>
        public bool Configuring;
        /// <summary>Null while not run by the schedule; "Running" while the wrapper runs it; "Error" when it refused to.</summary>
        public string Run;
        public List<Tuple<DateTime, int, string>> Log = new List<Tuple<DateTime, int, string>>();
        public XmlElement Root { get { return Doc.DocumentElement; } }
        public string Name { get { return X.Get(Root, "Name"); } }

        public void AddLog(int code, string details)
        {
            DateTime t = DateTime.Now;
            if (Log.Count > 0 && t <= Log[Log.Count - 1].Item1)
                t = Log[Log.Count - 1].Item1.AddTicks(1);
            Log.Add(Tuple.Create(t, code, details));
        }

        public static XmlDocument Copy(XmlDocument d) { return (XmlDocument)d.CloneNode(true); }
    }

    class GraphStore : IGraphRequestHandler
    {
        readonly SchedulerService _svc;
        readonly List<Graph> _graphs = new List<Graph>();

        public GraphStore(SchedulerService svc) { _svc = svc; }

        public Graph Find(string name) { return _graphs.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)); }

        public Graph Get(string name)
        {
            Graph g = Find(name);
            if (g == null)
                throw new RequestException(2, "No graph " + name + ".");
            return g;
        }

        bool InConfiguration(Graph g) { return g.Holder != Guid.Empty && _svc.IsAlive(g.Holder); }

        bool HeldByOther(Graph g, Guid session) { return g.Holder != Guid.Empty && g.Holder != session && _svc.IsAlive(g.Holder); }

        string State(Graph g)
        {
            if (InConfiguration(g))
                return "Configuration";
            if (g.Run == "Running")
                return X.Get(_svc.Forward(_svc.Runner, GraphObj(g), "<Request Request=\"GetState\" />"), "State");
            return g.Run ?? "Stopped";
        }

        /// <summary>
        /// Runs the graphs whose task's schedule is active and not being configured, and stops the
        /// others, through the wrapper: CreateGraph with CreationPurpose Running, then Stop and
        /// DeleteGraph. The graph log tells of each start, stop and refusal.
        /// </summary>
        public void Sync()
        {
            foreach (Graph g in _graphs)
            {
                bool run = _svc.IsActive(_svc.TaskOf(g.Name)) && !InConfiguration(g);
                try
                {
                    if (run && g.Run == null)
                    {
                        g.Run = "Error";
                        _svc.Forward(_svc.Runner, GraphObj(g), "<Request Request=\"CreateGraph\" CreationPurpose=\"Running\">" + g.Doc.OuterXml + "</Request>");
                        g.Run = "Running";
                        g.AddLog(-5, null);
                    }
                    else if (!run && g.Run != null)
                    {
                        bool running = g.Run == "Running";
                        g.Run = null;
                        if (running)
                        {
                            _svc.Forward(_svc.Runner, GraphObj(g), "<Request Request=\"Stop\" />");
                            _svc.Forward(_svc.Runner, GraphObj(g), "<Request Request=\"DeleteGraph\" />");
                            g.AddLog(-4, null);
                        }
                    }
                }
                catch (RequestException e) { g.AddLog(e.Code, e.Message); }
            }
        }

        static string GraphObj(Graph g) { return "<Graph Graph=\"" + System.Security.SecurityElement.Escape(g.Name) + "\" />"; }

        static string CreateRequest(Graph g) { return "<Request Request=\"CreateGraph\" CreationPurpose=\"Configuration\">" + g.Doc.OuterXml + "</Request>"; }

        XmlElement GraphNode(XmlElement parent, Graph g)
        {
            XmlElement n = (XmlElement)parent.AppendChild(parent.OwnerDocument.ImportNode(g.Root, true));
            X.Set(n, "State", State(g));
            return n;
        }

        public void ReleaseSession(Guid session)
        {
            foreach (Graph g in _graphs.Where(x => x.Holder == session))
            {
                g.Doc = Graph.Copy(g.Saved);
                g.Holder = Guid.Empty;
                g.Configuring = false;
            }
        }

        Graph Add(XmlElement config, string name)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null)
                return null;
            Graph g = new Graph();
            g.Doc.AppendChild(g.Doc.ImportNode(config, true));
            X.Set(g.Root, "Name", name);
            X.Set(g.Root, "State", null);
            if (X.Get(g.Root, "ProcessPriority") == null)
                X.Set(g.Root, "ProcessPriority", "32");
            ulong system = Environment.ProcessorCount >= 64 ? ulong.MaxValue : (1UL << Environment.ProcessorCount) - 1;
            X.Set(g.Root, "SystemAffinityMask", system.ToString(CultureInfo.InvariantCulture));
            if (X.Get(g.Root, "ProcessAffinityMask") == null)
                X.Set(g.Root, "ProcessAffinityMask", system.ToString(CultureInfo.InvariantCulture));
            g.Saved = Graph.Copy(g.Doc);
            _graphs.Add(g);
            return g;
        }

        /// <summary>Graph requests sent with the Server object.</summary>
        public bool ServerRequest(Guid session, XmlElement r, XmlElement res)
        {
            switch (X.Get(r, "Request"))
            {
                case "ListGraphs":
                    foreach (Graph g in _graphs.Where(x => !HeldByOther(x, session)))
                        GraphNode(res, g);
                    return true;
                case "ListOthersGraphs":
                    foreach (Graph g in _graphs.Where(x => HeldByOther(x, session)))
                        X.Add(res, "Graph", "Name", g.Name);
                    return true;
                case "CreateGraph":
                    {
                        Graph g = Add(r.OwnerDocument.CreateElement("Graph"), X.Get(r, "Name"));
                        if (g == null)
                            throw new RequestException(4, "Graph " + X.Get(r, "Name") + " exists.");
                        GraphNode(res, g);
                        return true;
                    }
                case "LoadGraph":
                    {
                        XmlElement config = X.Child(r, "Graph");
                        if (Add(config, X.Get(config, "Name")) == null)
                            throw new RequestException(18, "Graph " + X.Get(config, "Name") + " exists.");
                        return true;
                    }
                case "DeleteGraph":
                case "DeleteOtherGraph":
                    {
                        bool other = X.Get(r, "Request") == "DeleteOtherGraph";
                        int code = other ? 5 : 6;
                        Graph g = Find(X.Get(r, "Name"));
                        if (g == null || HeldByOther(g, session) != other)
                            throw new RequestException(code, "No such graph: " + X.Get(r, "Name") + ".");
                        if (State(g) == "Running")
                            throw new RequestException(code, "Graph " + g.Name + " is running.");
                        if (g.Configuring)
                            _svc.Forward(g.Holder, GraphObj(g), "<Request Request=\"DeleteGraph\" />");
                        _graphs.Remove(g);
                        _svc.GraphDeleted(g.Name);
                        return true;
                    }
            }
            throw new RequestException(2, "Unknown request " + X.Get(r, "Request") + ".");
        }

        public bool ProcessRequest(Guid session, XmlElement obj, XmlElement r, XmlElement res)
        {
            Graph g = Get(X.Get(obj, "Graph"));
            string request = X.Get(r, "Request") ?? "";
            if (HeldByOther(g, session))
                throw new RequestException(9, "Graph " + g.Name + " is configured by another user.");
            if ((request.StartsWith("Add") || request.StartsWith("Remove") || request.StartsWith("Set")) && State(g) == "Running")
                throw new RequestException(8, "Graph " + g.Name + " is running.");
            if (g.Configuring && g.Holder == session &&
                !(obj.Name == "Graph" && new[] { "EndConfiguration", "SetConfiguration", "Save", "GetLastLogTime", "GetLog", "ClearLog" }.Contains(request)))
            {
                _svc.Forward(session, obj.OuterXml, r.OuterXml, res);
                return true;
            }
            if (g.Run == "Running" && (obj.Name != "Graph" || request == "CheckChanges"))
            {
                _svc.Forward(_svc.Runner, obj.OuterXml, r.OuterXml, res);
                return true;
            }
            if ((obj.Name == "Graph" && (request == "ListProgram" || request == "ParseProgram")) || (obj.Name != "Graph" && request == "GetStatistics"))
            {
                FromStored(g, obj, r, res);
                return true;
            }
            if (obj.Name == "Graph")
                return GraphRequest(session, g, request, r, res);
            return ComponentRequest(g, Component(g, obj), request, r, res);
        }

        /// <summary>
        /// Has the wrapper answer a request from the graph as stored: it is loaded there as a
        /// configuration graph under a name of its own (the graph may run under its name), asked
        /// and deleted. Nothing is parsed in a graph just loaded, so its program list is parsed.
        /// </summary>
        void FromStored(Graph g, XmlElement obj, XmlElement r, XmlElement res)
        {
            string name = g.Name + " " + Guid.NewGuid().ToString("N");
            string graphObj = "<Graph Graph=\"" + System.Security.SecurityElement.Escape(name) + "\" />";
            XmlElement o = (XmlElement)obj.CloneNode(true);
            X.Set(o, "Graph", name);
            _svc.Forward(_svc.Runner, graphObj, CreateRequest(g));
            try
            {
                _svc.Forward(_svc.Runner, o.OuterXml, X.Get(r, "Request") == "ListProgram" ? "<Request Request=\"ParseProgram\" />" : r.OuterXml, res);
            }
            finally
            {
                _svc.Forward(_svc.Runner, graphObj, "<Request Request=\"DeleteGraph\" />");
            }
        }

        static XmlElement Component(Graph g, XmlElement obj)
        {
            string id = X.Get(obj, "Id");
            IEnumerable<XmlElement> all = g.Root.SelectNodes("//*").OfType<XmlElement>();
            XmlElement c;
            if (obj.Name == "OutputProgram")
                c = all.FirstOrDefault(e => e.Name == "OutputDevice" && X.Get(e, "OutputProgram") == id);
            else if (obj.Name == "InputDevice" || obj.Name == "OutputDevice")
                c = X.Children(g.Root, obj.Name).FirstOrDefault(e => X.Get(e, "Id") == id);
            else
                c = all.FirstOrDefault(e => e.Name == obj.Name && X.Get(e, "Id") == id);
            if (c == null)
                throw new RequestException(2, "No " + obj.Name + " " + id + " in graph " + g.Name + ".");
            return c;
        }

        bool GraphRequest(Guid session, Graph g, string request, XmlElement r, XmlElement res)
        {
            switch (request)
            {
                case "GetConfiguration":
                case "Save":
                    GraphNode(res, g);
                    return true;
                case "SetConfiguration":
                    {
                        string name = X.Get(r, "Name"), config = X.Get(r, "Configuration");
                        if (name != null)
                        {
                            if (Find(name) != null && Find(name) != g)
                                throw new RequestException(17, "Graph " + name + " exists.");
                            _svc.GraphRenamed(g.Name, name);
                            X.Set(g.Root, "Name", name);
                            X.Set(g.Saved.DocumentElement, "Name", name);
                            g.AddLog(-6, name);
                        }
                        if (config != null)
                        {
                            XmlDocument d = new XmlDocument();
                            d.LoadXml(config);
                            string keep = g.Name;
                            g.Doc.RemoveAll();
                            g.Doc.AppendChild(g.Doc.ImportNode(d.DocumentElement, true));
                            X.Set(g.Root, "Name", keep);
                            g.AddLog(-7, null);
                        }
                        return true;
                    }
                case "BeginConfiguration":
                    if (State(g) == "Running")
                        throw new RequestException(8, "Graph " + g.Name + " is running.");
                    if (!g.Configuring || g.Holder != session)
                        _svc.Forward(session, GraphObj(g), CreateRequest(g));
                    g.Holder = session;
                    g.Configuring = true;
                    g.AddLog(-1, null);
                    return true;
                case "EndConfiguration":
                    if (g.Holder != session)
                        throw new RequestException(9, "Graph " + g.Name + " is not in configuration mode.");
                    if (X.Get(r, "Save") == "True")
                    {
                        XmlElement config = X.Child(_svc.Forward(session, GraphObj(g), "<Request Request=\"GetConfiguration\" />"), "Graph");
                        g.Doc.RemoveAll();
                        g.Doc.AppendChild(g.Doc.ImportNode(config, true));
                        g.Saved = Graph.Copy(g.Doc);
                        g.AddLog(-3, null);
                    }
                    else
                        g.Doc = Graph.Copy(g.Saved);
                    _svc.Forward(session, GraphObj(g), "<Request Request=\"DeleteGraph\" />");
                    g.Holder = Guid.Empty;
                    g.Configuring = false;
                    g.AddLog(-2, null);
                    return true;
                case "BeginTransaction":
                    g.Transaction = Graph.Copy(g.Doc);
                    return true;
                case "EndTransaction":
                case "CancelTransaction":
                    if (g.Transaction == null)
                        throw new RequestException(2, "No transaction.");
                    if (request == "CancelTransaction")
                        g.Doc = g.Transaction;
                    g.Transaction = null;
                    return true;
                case "CheckChanges":
                    X.Set(res, "Changed", g.Doc.OuterXml == g.Saved.OuterXml ? "False" : "True");
                    return true;
                case "GetCPUUsage":
                    foreach (string a in new[] { "ProcessPriority", "ProcessAffinityMask", "SystemAffinityMask" })
                        X.Set(res, a, X.Get(g.Root, a));
                    return true;
                case "SetCPUUsage":
                    X.Set(g.Root, "ProcessPriority", Convert.ToUInt32(X.Get(r, "ProcessPriority")).ToString(CultureInfo.InvariantCulture));
                    X.Set(g.Root, "ProcessAffinityMask", Convert.ToUInt64(X.Get(r, "ProcessAffinityMask")).ToString(CultureInfo.InvariantCulture));
                    return true;
                case "ListInputDevices":
                case "ListOutputDevices":
                    foreach (XmlElement d in X.Children(g.Root, request == "ListInputDevices" ? "InputDevice" : "OutputDevice"))
                        res.AppendChild(res.OwnerDocument.ImportNode(d, true));
                    return true;
                case "AddInputDevice":
                case "AddOutputDevice":
                    {
                        string kind = request.Substring(3);
                        XmlElement d = (XmlElement)g.Root.AppendChild(g.Doc.ImportNode(X.Child(r, kind), true));
                        X.Set(d, "Id", Guid.NewGuid().ToString());
                        X.Add(res, kind, "DisplayName", X.Get(d, "DisplayName"), "Id", X.Get(d, "Id"));
                        return true;
                    }
                case "RemoveInputDevice":
                case "RemoveOutputDevice":
                    {
                        string kind = request.Substring(6), id = X.Get(X.Child(r, kind), "Id");
                        XmlElement d = X.Children(g.Root, kind).FirstOrDefault(e => X.Get(e, "Id") == id);
                        if (d == null)
                            throw new RequestException(2, "No " + kind + " " + id + ".");
                        g.Root.RemoveChild(d);
                        if (kind == "OutputDevice")
                            foreach (XmlElement link in g.Root.SelectNodes("//OutputDevice[@OutputProgram]").OfType<XmlElement>().Where(e => X.Get(e, "Id") == id).ToList())
                                link.ParentNode.RemoveChild(link);
                        return true;
                    }
                case "GetLastLogTime":
                    X.Set(res, "Time", (g.Log.Count > 0 ? g.Log[g.Log.Count - 1].Item1 : DateTime.Now).ToBinary().ToString(CultureInfo.InvariantCulture));
                    return true;
                case "GetLog":
                    {
                        string start = X.Get(r, "StartTime");
                        DateTime from = start == null ? DateTime.MinValue : DateTime.FromBinary(Convert.ToInt64(start, CultureInfo.InvariantCulture));
                        foreach (var e in g.Log.Where(e => e.Item1 > from))
                            X.Add(res, "Log", "Time", e.Item1.ToBinary().ToString(CultureInfo.InvariantCulture),
                                "MessageCode", e.Item2.ToString(CultureInfo.InvariantCulture), "Details", e.Item3);
                        return true;
                    }
                case "ClearLog":
                    g.Log.Clear();
                    return true;
            }
            throw new RequestException(2, "Unknown request " + request + ".");
        }

        static void SetSettings(XmlElement c, string configuration)
        {
            foreach (XmlElement s in X.Children(c, "Settings"))
                c.RemoveChild(s);
            if (string.IsNullOrEmpty(configuration))
                return;
            XmlDocument d = new XmlDocument();
            d.LoadXml("<Root>" + configuration + "</Root>");
            foreach (XmlElement s in X.Children(d.DocumentElement, "Settings"))
                c.PrependChild(c.OwnerDocument.ImportNode(s, true));
        }

        static XmlElement AddChild(XmlElement c, string name)
        {
            XmlElement e = (XmlElement)c.AppendChild(c.OwnerDocument.CreateElement(name));
            X.Set(e, "Id", Guid.NewGuid().ToString());
            return e;
        }

        static void Import(XmlElement to, XmlElement from, params string[] names)
        {
            foreach (XmlElement e in from.ChildNodes.OfType<XmlElement>().Where(e => names.Contains(e.Name)))
                to.AppendChild(to.OwnerDocument.ImportNode(e, true));
        }

        XmlElement ById(XmlElement c, string name, string id)
        {
            XmlElement e = X.Children(c, name).FirstOrDefault(x => X.Get(x, name == "OutputDevice" ? "OutputProgram" : "Id") == id);
            if (e == null)
                throw new RequestException(2, "No " + name + " " + id + ".");
            return e;
        }

        bool ComponentRequest(Graph g, XmlElement c, string request, XmlElement r, XmlElement res)
        {
            switch (request)
            {
                case "GetConfiguration":
                    X.Set(res, "Configuration", string.Concat(X.Children(c, "Settings").Select(s => s.OuterXml)));
                    Import(res, c, "Settings", "Video", "Audio");
                    return true;
                case "SetConfiguration":
                    foreach (XmlAttribute a in r.Attributes.Cast<XmlAttribute>().Where(a => a.Name != "Request" && a.Name != "Id" && a.Name != "Configuration" && a.Name != "OutputDevice").ToList())
                        X.Set(c, a.Name, a.Value);
                    if (X.Get(r, "Configuration") != null)
                        SetSettings(c, X.Get(r, "Configuration"));
                    string[] replaced = r.ChildNodes.OfType<XmlElement>().Select(e => e.Name).Distinct().ToArray();
                    foreach (XmlElement e in c.ChildNodes.OfType<XmlElement>().Where(e => replaced.Contains(e.Name)).ToList())
                        c.RemoveChild(e);
                    Import(c, r, replaced);
                    return true;
                case "SetClocks":
                    foreach (XmlElement d in X.Children(g.Root, "InputDevice").Concat(X.Children(g.Root, "OutputDevice")))
                        X.Set(d, "HasClocks", d == c ? "True" : null);
                    return true;
                case "AddProgram":
                    {
                        XmlElement p = AddChild(c, "Program");
                        X.Set(p, "Name", X.Get(r, "Name"));
                        X.Set(p, "Number", X.Get(r, "Number"));
                        Import(p, r, "Stream");
                        res.AppendChild(res.OwnerDocument.ImportNode(p, true));
                        return true;
                    }
                case "RemoveProgram":
                    c.RemoveChild(ById(c, "Program", X.Get(r, "Id")));
                    return true;
                case "GetStreamsInfo":
                    foreach (XmlElement s in X.Children(c, "Stream"))
                        X.Add(X.Add(res, "Stream", "PID", X.Get(s, "PID"), "Name", X.Get(s, "Name") ?? X.Get(s, "Type"), "IsScrambled", "0",
                            "IsRunning", State(g) == "Running" ? "1" : "0", "ServiceType", "1"), "Param", "Name", "Type", "Value", X.Get(s, "Type"));
                    return true;
                case "AddTitleEngine":
                    {
                        XmlElement t = AddChild(c, "TitleEngine");
                        X.Set(t, "Type", X.Get(r, "Type"));
                        SetSettings(t, X.Get(r, "Configuration"));
                        X.Add(res, "TitleEngine", "Id", X.Get(t, "Id"));
                        return true;
                    }
                case "AddEncoder":
                    {
                        XmlElement e = AddChild(c, "Encoder");
                        Import(e, r, "Video", "Audio");
                        X.Add(res, "Encoder", "Id", X.Get(e, "Id"));
                        return true;
                    }
                case "AddSplicer":
                    {
                        XmlElement s = AddChild(c, "Splicer");
                        SetSettings(s, X.Get(r, "Configuration"));
                        X.Add(res, "Splicer", "Id", X.Get(s, "Id"));
                        return true;
                    }
                case "RemoveTitleEngine":
                case "RemoveEncoder":
                case "RemoveSplicer":
                    {
                        string kind = request.Substring(6);
                        c.RemoveChild(ById(c, kind, X.Get(r, kind)));
                        return true;
                    }
                case "AddOutputProgram":
                    {
                        string device = X.Get(r, "OutputDevice"), number = X.Get(r, "Number");
                        if (!X.Children(g.Root, "OutputDevice").Any(d => X.Get(d, "Id") == device))
                            throw new RequestException(2, "No output device " + device + ".");
                        if (g.Root.SelectNodes("//OutputDevice[@OutputProgram]").OfType<XmlElement>().Any(e => X.Get(e, "Id") == device && X.Get(e, "Number") == number))
                            throw new RequestException(2, "Output program " + number + " exists on the device.");
                        XmlElement link = (XmlElement)c.AppendChild(c.OwnerDocument.CreateElement("OutputDevice"));
                        X.Set(link, "Id", device);
                        X.Set(link, "OutputProgram", Guid.NewGuid().ToString());
                        foreach (string a in new[] { "Number", "PID", "PIDPCR", "Name", "Provider" })
                            X.Set(link, a, X.Get(r, a));
                        Import(link, r, "Stream");
                        X.Set(res, "Id", X.Get(link, "OutputProgram"));
                        return true;
                    }
                case "RemoveOutputProgram":
                    {
                        XmlElement link = X.Children(c, "OutputDevice").FirstOrDefault(e => X.Get(e, "Id") == X.Get(r, "OutputDevice") && X.Get(e, "Number") == X.Get(r, "Number"));
                        if (link == null)
                            throw new RequestException(2, "No output program " + X.Get(r, "Number") + ".");
                        c.RemoveChild(link);
                        return true;
                    }
            }
            throw new RequestException(2, "Unknown request " + request + ".");
        }
    }
}
