/*
 * Runs as one shared service instance that several calls may enter at once, so the session table,
 * the graph list, and graph creation and deletion are handled under one lock. A client opens a
 * session with a lifetime in seconds and must renew it before that time runs out. Each session
 * call and each request first purges expired sessions and deletes the graphs they own. A request
 * arrives as two XML strings, an object and a request, and is answered with a Result document.
 * Once the addressed graph is found, the request is handed to that graph's component outside the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml;
using SLGraphServiceLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// The ISLGraphWrapper service: keeps the client sessions, the graphs they create and the
    /// encoder types, and routes each request by its object XML. An object with a Graph attribute
    /// goes to that graph (Graph) or to its InputDevice, input Program, Encoder, TitleEngine,
    /// Splicer, OutputDevice or OutputProgram; any other object
    /// is served by the device manager, the licence manager or the encoder list here.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class GraphManager : ISLGraphWrapper
    {
        /// <summary>
        /// Guards _sessions and _graphs; each public entry point takes it before purging expired
        /// sessions.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Maps a session id to its UTC expiry time; the next purge removes any entry whose time
        /// has passed.
        /// </summary>
        private readonly Dictionary<string, DateTime> _sessions = new Dictionary<string, DateTime>();
        /// <summary>
        /// Holds every live graph of every session. A graph is found by exact, case-sensitive name
        /// and records the id of the session that created it.
        /// </summary>
        private readonly List<Graph> _graphs = new List<Graph>();
        /// <summary>
        /// Filled once by the constructor and only read afterwards.
        /// </summary>
        private readonly List<EncoderType> _encoderTypes = new List<EncoderType>();

        /// <summary>
        /// Encoder types are read from the Encoders folder beside the program.
        /// </summary>
        public GraphManager()
        {
            // The AppDomain base directory is the program's folder, whatever the current working
            // directory is.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Encoders");
            // Without this folder the list stays empty and ListEncoders reports nothing. An
            // unreadable XML file throws here, and the service is not constructed.
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                    _encoderTypes.Add(new EncoderType(file));
            }
        }

        internal EncoderType getEncoderTypeById(string id)
        {
            // Ids compare case-insensitively, so "avc" finds a type whose Id is "AVC". With
            // duplicate ids, the first file enumerated wins, and a null id matches nothing.
            foreach (EncoderType encoderType in _encoderTypes)
            {
                if (string.Compare(encoderType.Id, id, true) == 0)
                    return encoderType;
            }
            return null;
        }

        public bool OpenSession(string sessionId, int secondsToDeath)
        {
            lock (_lock)
            {
                RemoveExpiredSessions();
                // The indexer either adds a new session or renews an existing one, without error.
                // For example, 30 sets the expiry 30 s from now; zero or a negative value makes
                // the session expire at the next purge.
                _sessions[sessionId] = DateTime.UtcNow.AddSeconds(secondsToDeath);
                return true;
            }
        }

        public bool UpdateSessionState(string sessionId, int secondsToDeath)
        {
            lock (_lock)
            {
                RemoveExpiredSessions();
                // Only renews: a session purged just above cannot be revived here and must be
                // opened again.
                if (!_sessions.ContainsKey(sessionId))
                    return false;
                _sessions[sessionId] = DateTime.UtcNow.AddSeconds(secondsToDeath);
                return true;
            }
        }

        /// <summary>
        /// The graphs the session created are deleted with it.
        /// </summary>
        public bool CloseSession(string sessionId)
        {
            lock (_lock)
            {
                RemoveExpiredSessions();
                // Remove returns false for an unknown or already purged session, and then nothing
                // is deleted.
                if (!_sessions.Remove(sessionId))
                    return false;
                // FindAll returns a separate list, so DeleteGraph can remove entries from _graphs
                // while this loop runs.
                foreach (Graph graph in _graphs.FindAll(g => g.OwnerSessionId == sessionId))
                    DeleteGraph(graph);
                return true;
            }
        }

        public bool ProcessRequest(string sessionId, string obj, string request, out string result)
        {
            // The Result element is created before any parsing, so even a parse failure yields a
            // well-formed answer.
            XmlDocument xmlDocRes = new XmlDocument();
            XmlNode xmlResult = xmlDocRes.AppendChild(xmlDocRes.CreateElement("Result"));
            bool ret = false;
            try
            {
                XmlDocument xmlDocObj = new XmlDocument();
                xmlDocObj.LoadXml(obj);
                XmlDocument xmlDocReq = new XmlDocument();
                xmlDocReq.LoadXml(request);
                ret = ProcessRequest(sessionId, xmlDocObj.DocumentElement, xmlDocReq, xmlDocRes, xmlResult);
            }
            catch (Exception e)
            {
                // Any exception becomes error 1 carrying the exception message. Sources include
                // malformed object or request XML, an unknown CreationPurpose and the routed
                // handlers.
                XmlHelper.AddErrorDescription(xmlResult, 1, e.Message);
                ret = false;
            }
            // result is set on every path, whether the request succeeded or failed.
            result = XmlHelper.WriteToString(xmlDocRes);
            return ret;
        }

        private bool ProcessRequest(string sessionId, XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // The request document's top element must be Request with a Request attribute naming
            // the operation; otherwise error 2 is reported.
            XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
            XmlAttribute attrRequest = (xmlRequest != null) ? XmlHelper.GetAttributeByName(xmlRequest, "Request") : null;
            if (attrRequest == null)
            {
                XmlHelper.AddErrorDescription(xmlResult, 2, "Request is invalid.");
                return false;
            }

            Graph graph;
            lock (_lock)
            {
                // Purging before the lookup means a session whose time ran out gets error 7, and
                // its graphs are already deleted.
                RemoveExpiredSessions();
                if (!_sessions.ContainsKey(sessionId))
                {
                    XmlHelper.AddErrorDescription(xmlResult, 7, "Session " + sessionId + " is not open.");
                    return false;
                }

                XmlAttribute attrGraph = XmlHelper.GetAttributeByName(xmlObj, "Graph");
                if (attrGraph == null)
                {
                    // The handlers are tried in order, licences, then devices, then encoders, and
                    // the first one returning true ends the search. If none accepts the request,
                    // false is returned.
                    return LicenceManager.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult) ||
                           DeviceManager.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult) ||
                           ProcessEncodersRequest(xmlRequest, attrRequest.Value, xmlDocRes, xmlResult);
                }

                // The lookup is exact and case-sensitive; graph is null when no graph has that
                // name.
                graph = _graphs.Find(g => g.GraphName == attrGraph.Value);
                // CreateGraph is handled before the existence check because the graph must not
                // exist yet.
                if ((xmlObj.Name == "Graph") && (attrRequest.Value == "CreateGraph"))
                    return CreateGraph(sessionId, attrGraph.Value, graph, xmlRequest, xmlResult);
                if (graph == null)
                {
                    XmlHelper.AddErrorDescription(xmlResult, 7, "Graph " + attrGraph.Value + " does not exist.");
                    return false;
                }
                if ((xmlObj.Name == "Graph") && (attrRequest.Value == "DeleteGraph"))
                {
                    DeleteGraph(graph);
                    return true;
                }
            }

            // From here the lock is released: the graph was found under it, but the component
            // request runs unlocked and may overlap with other requests.
            XmlAttribute attrId = XmlHelper.GetAttributeByName(xmlObj, "Id");
            if (xmlObj.Name == "Graph")
                return graph.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            // Each branch below needs an Id attribute. A missing Id, or an id the graph lacks,
            // falls through to error 7.
            if ((xmlObj.Name == "InputDevice") && (attrId != null))
            {
                InputDevice inputDevice = graph.GetInputDevice(attrId.Value);
                if (inputDevice != null)
                    return inputDevice.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            else if ((xmlObj.Name == "Program") && (attrId != null))
            {
                // An input Program is addressed by its device's id plus its own Id. For example,
                // InputDevice="in1" Id="2" asks device in1 for program 2.
                XmlAttribute attrDevice = XmlHelper.GetAttributeByName(xmlObj, "InputDevice");
                InputDevice inputDevice = (attrDevice != null) ? graph.GetInputDevice(attrDevice.Value) : null;
                InputProgram inputProgram = (inputDevice != null) ? inputDevice.GetProgramById(attrId.Value) : null;
                if (inputProgram != null)
                    return inputProgram.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            else if ((xmlObj.Name == "Encoder") && (attrId != null))
            {
                Encoder encoder = graph.GetEncoder(attrId.Value);
                if (encoder != null)
                    return encoder.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            else if ((xmlObj.Name == "TitleEngine") && (attrId != null))
            {
                TitleEngine titleEngine = graph.GetTitleEngine(attrId.Value);
                if (titleEngine != null)
                    return titleEngine.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            else if ((xmlObj.Name == "Splicer") && (attrId != null))
            {
                Splicer splicer = graph.GetSplicer(attrId.Value);
                if (splicer != null)
                    return splicer.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            else if ((xmlObj.Name == "OutputDevice") && (attrId != null))
            {
                OutputDevice outputDevice = graph.GetOutputDevice(attrId.Value);
                if (outputDevice != null)
                    return outputDevice.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            else if ((xmlObj.Name == "OutputProgram") && (attrId != null))
            {
                // An OutputProgram is found through its OutputDevice id together with its own Id.
                XmlAttribute attrDevice = XmlHelper.GetAttributeByName(xmlObj, "OutputDevice");
                OutputProgram outputProgram = (attrDevice != null) ? graph.GetOutputProgramById(attrDevice.Value, attrId.Value) : null;
                if (outputProgram != null)
                    return outputProgram.ProcessRequest(xmlObj, xmlDocReq, xmlDocRes, xmlResult);
            }
            // Reached for an unknown element name, a missing Id or owner attribute, or a component
            // the graph does not have.
            XmlHelper.AddErrorDescription(xmlResult, 7, "Object " + xmlObj.Name + " was not found.");
            return false;
        }

        /// <summary>
        /// CreateGraph: the Graph child of the request is loaded for the CreationPurpose given
        /// (Configuration, Check or Running). A graph that fails to load is not kept.
        /// </summary>
        private bool CreateGraph(string sessionId, string name, Graph existing, XmlNode xmlRequest, XmlNode xmlResult)
        {
            // This runs under the caller's lock, so of two concurrent CreateGraph calls with the
            // same name, the second gets error 18.
            if (existing != null)
            {
                XmlHelper.AddErrorDescription(xmlResult, 18, "Graph " + name + " exists.");
                return false;
            }
            XmlNode xmlGraph = XmlHelper.GetFirtsElementByName("Graph", xmlRequest.ChildNodes);
            XmlAttribute attrPurpose = XmlHelper.GetAttributeByName(xmlRequest, "CreationPurpose");
            if (xmlGraph == null)
            {
                XmlHelper.AddErrorDescription(xmlResult, 2, "Request is invalid.");
                return false;
            }
            // The name from the object's Graph attribute is written onto the request's Graph
            // element before that element is loaded.
            XmlHelper.AppendAttribute(xmlGraph, "Name", name);
            // Parsing ignores case, so "running" selects Running. A missing attribute defaults to
            // Check; an unknown value throws and ends as error 1.
            GraphCreationPurpose purpose = (attrPurpose != null) ? (GraphCreationPurpose)Enum.Parse(typeof(GraphCreationPurpose), attrPurpose.Value, true) : GraphCreationPurpose.Check;

            // The graph records its creating session, which CloseSession and the purge use to find
            // and delete it.
            Graph graph = new Graph(this, sessionId, purpose);
            if (!graph.LoadConfiguration(xmlGraph, xmlResult))
                return false;
            // The graph is added only after a successful load, so a failed load leaves no entry
            // behind.
            _graphs.Add(graph);
            return true;
        }

        private void DeleteGraph(Graph graph)
        {
            // The graph leaves the list first, so it is gone from the service even if the engine
            // call below fails.
            _graphs.Remove(graph);
            // A fresh engine manager is created for each deletion, and its wrapper is released in
            // finally.
            SLGraphMgr slGraphMgr = new SLGraphMgr();
            try
            {
                // Engine errors are swallowed, so a deletion never reports failure to its caller.
                slGraphMgr.DeleteGraphByName(graph.GraphName);
            }
            catch
            {
            }
            finally
            {
                // ReleaseComObject throws on an object that is not a COM object, hence the check.
                if (Marshal.IsComObject(slGraphMgr))
                    Marshal.ReleaseComObject(slGraphMgr);
            }
        }

        private void RemoveExpiredSessions()
        {
            // Expired ids are collected first because removing from a Dictionary while enumerating
            // it throws InvalidOperationException.
            List<string> expired = new List<string>();
            foreach (KeyValuePair<string, DateTime> session in _sessions)
            {
                if (session.Value < DateTime.UtcNow)
                    expired.Add(session.Key);
            }
            foreach (string sessionId in expired)
            {
                _sessions.Remove(sessionId);
                foreach (Graph graph in _graphs.FindAll(g => g.OwnerSessionId == sessionId))
                    DeleteGraph(graph);
            }
        }

        /// <summary>
        /// ListEncoders, GetEncoderConfig (Id) and GetEncoderPresetConfig (Encoder, Preset and an
        /// optional Language).
        /// </summary>
        private bool ProcessEncodersRequest(XmlNode xmlRequest, string requestName, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // Returns true even when no encoder types were loaded.
            if (requestName == "ListEncoders")
            {
                foreach (EncoderType encoderType in _encoderTypes)
                    encoderType.Save(xmlDocRes, xmlResult);
                return true;
            }
            if (requestName == "GetEncoderConfig")
            {
                // A missing Id attribute gives null, which matches no type, so false is returned
                // with no error description added here.
                EncoderType encoderType = getEncoderTypeById(XmlHelper.GetAttributeByName(xmlRequest, "Id")?.Value);
                if (encoderType == null)
                    return false;
                encoderType.getConfig(xmlResult);
                return true;
            }
            if (requestName == "GetEncoderPresetConfig")
            {
                EncoderType encoderType = getEncoderTypeById(XmlHelper.GetAttributeByName(xmlRequest, "Encoder")?.Value);
                // The preset is looked up only when the encoder type exists; preset ids also
                // compare case-insensitively.
                EncoderPreset preset = (encoderType != null) ? encoderType.getPresetsById(XmlHelper.GetAttributeByName(xmlRequest, "Preset")?.Value) : null;
                if (preset == null)
                    return false;
                // Language is optional and is passed as null when absent.
                preset.getConfig(XmlHelper.GetAttributeByName(xmlRequest, "Language")?.Value, xmlResult);
                return true;
            }
            return false;
        }
    }
}
