/*
 * Represents one remote graph as a COM-visible client object. Most public operations build a small
 * Request XML document, send it with this graph's identity string through the scheduler's
 * ProcessRequest, read the Result element of the reply, and copy the outcome into local device,
 * program, CPU and log state. Methods return 0 on success and E_FAIL when the request fails or
 * anything throws; the shared _errorInfo is cleared at the start of most request methods and is
 * reported by GetLastErrorInfo. The identity string has to be current before any request, so a
 * rename rebuilds it and every device's string. Cached getters answer from fields without a round
 * trip, while Update, the Update*Devices methods, ParseProgram and ListProgram refresh those
 * caches from the server.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("153990FB-69BE-47d4-85EF-BD4F652FBFA3")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SLGraphClient.SLGGraph")]
    public class SLGGraph : ISLGGraph, ISLGGraph2, ISLGSupportErrorInfo
    {
        // Members

        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Serialized copy of the graph element, rooted in a fresh Graph element. It is set by the
        /// constructor, Update and SetXmlConfiguration, and GetXmlConfiguration returns it without
        /// contacting the server.
        /// </summary>
        private string _xmlConfiguration;
        /// <summary>
        /// CPU values cached from the last Update, SetXmlConfiguration, SetCPUUsage or
        /// UpdateCPUUsage. GetCPUUsage returns them as they are, so they can lag behind the server.
        /// </summary>
        private UInt32 _processPriority;
        private UInt64 _processAffinityMask;
        private UInt64 _systemAffinityMask;
        /// <summary>
        /// Identity string passed as the first argument of every ProcessRequest call so the
        /// scheduler knows which graph on which server the request targets. It is rebuilt by
        /// UpdateObjectString.
        /// </summary>
        private string _xmlObjString;
        /// <summary>
        /// Live lists that are swapped out or cleared by the load and update methods. Enumerators
        /// handed out earlier keep walking whichever list instance they were created from.
        /// </summary>
        private List<SLGInputDevice> _inputDevices = new List<SLGInputDevice>();
        private List<SLGOutputDevice> _outputDevices = new List<SLGOutputDevice>();
        private List<SLGProgram> _programs = new List<SLGProgram>();
        /// <summary>
        /// Receives the scheduler's error from a failed ProcessRequest. Because request methods
        /// clear it first, it only reflects the most recent request.
        /// </summary>
        private ErrorInfo _errorInfo = new ErrorInfo();
        /// <summary>
        /// DateTime.MinValue is the marker for no known log time. While it holds, UpdateLog omits
        /// the StartTime attribute and asks for the whole log.
        /// </summary>
        private DateTime _lastLogTime = DateTime.MinValue;
        /// <summary>
        /// Stays true until GetLastLogTime succeeds. Until then, UpdateLog only fetches the
        /// server's last log time and gathers no entries.
        /// </summary>
        private bool _noLogReceived = true;

        private SLGScheduler _scheduler;
        private SLGServer _server;
        private SLGGraphState _state = SLGGraphState.Stopped;
        private string _name;
        private string _log = "";
        private SLGTask _task;
        /// <summary>
        /// The last device loaded with a HasClocks attribute equal to XmlTags.True. It may be an
        /// input or an output device, which is why the field is typed as object.
        /// </summary>
        private object _deviceWithClocks;

        /// <summary>
        /// Graphs this graph depends on, exposed as the same list object through GraphDependencies
        /// and read by IsDependant.
        /// </summary>
        private List<SLGGraph> _graphDependencies = new List<SLGGraph>();

        // cTor

        internal SLGGraph(XmlNode xmlGraph, SLGScheduler scheduler, SLGServer server)
        {
            // _server has to be assigned before UpdateObjectString runs below, because that method
            // reads _server.Name.
            _server = server;
            _scheduler = scheduler;
            // The node must carry a name attribute. GetAttributeByName can return null, as the
            // State check below shows, and this line reads .Value with no check.
            _name = XmlHelper.GetAttributeByName(xmlGraph, XmlTags.Name).Value;
            // Compared case-insensitively. Running and Configuration map to their states and Error
            // maps to Stopped; an absent or unrecognised value keeps the default of Stopped.
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlGraph, XmlTags.State);
            if (attr != null)
            {
                // Parse State attribute
                if (string.Compare(attr.Value, XmlTags.Running, true) == 0)
                    _state = SLGGraphState.Running;
                else
                {
                    if (string.Compare(attr.Value, XmlTags.Configuration, true) == 0)
                        _state = SLGGraphState.Configuration;
                    else
                    {
                        if (string.Compare(attr.Value, XmlTags.Error, true) == 0)
                            _state = SLGGraphState.Stopped;
                    }
                }
            }

            // Builds the identity string now, before any request method can be called on the new
            // object.
            UpdateObjectString();

            // Save configuration            
            XmlDocument xmlDoc = new XmlDocument();
            // Copies the incoming node under a new Graph root so the cached configuration no
            // longer depends on the caller's document.
            XmlNode node = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Graph));
            XmlHelper.CopyNode(node, xmlGraph);
            _xmlConfiguration = XmlHelper.WriteToString(xmlDoc);
        }

        // Private methods

        private void UpdateObjectString()
        {
            // Produces a document with a single Graph element that carries the graph name and the
            // server name as attributes. Its serialized form becomes _xmlObjString.
            XmlDocument xmlDoc = new XmlDocument();
            // Graph
            XmlNode gNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Graph));
            XmlHelper.AppendAttribute(gNode, XmlTags.Graph, _name);
            XmlHelper.AppendAttribute(gNode, XmlTags.Server, _server.Name);

            _xmlObjString = XmlHelper.WriteToString(xmlDoc);
        }

        // Properties

        internal SLGScheduler Scheduler
        {
            // Exposed internally so other client objects can route their own requests through the
            // same scheduler.
            get { return _scheduler; }
        }

        public SLGServer Server
        {
            get { return _server; }
        }

        public string Name
        {
            get { return _name; }
        }

        public SLGTask Task
        {
            get { return _task; }
        }

        public SLGGraphState State
        {
            get { return _state; }
        }

        public string Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through this property are what
        /// IsDependant reads.
        /// </summary>
        internal List<SLGGraph> GraphDependencies
        {
            get { return _graphDependencies; }
        }

        public object DeviceWithClocks
        {
            get { return _deviceWithClocks; }
            // The setter is internal, so only this assembly can choose a different clock device.
            internal set { _deviceWithClocks = value; }
        }

        // Enumerators

        public IEnumerator<SLGOutputDevice> GetOutputDevicesEnumerator()
        {
            // Enumerates the live list. With List<T>, adding to or removing from that same list
            // makes a later MoveNext throw InvalidOperationException, but replacing the list in
            // UpdateOutputDevices leaves this enumerator on the old list.
            return (IEnumerator<SLGOutputDevice>)(_outputDevices.GetEnumerator());
        }

        public IEnumerator<SLGInputDevice> GetInputDevicesEnumerator()
        {
            return (IEnumerator<SLGInputDevice>)(_inputDevices.GetEnumerator());
        }

        public IEnumerator<SLGProgram> GetProgramsEnumerator()
        {
            return (IEnumerator<SLGProgram>)(_programs.GetEnumerator());
        }

        /// <summary>
        /// Refreshes only _state from a graph node. Running, Configuration and Stopped map directly
        /// and Error maps to Stopped; any other value, or a missing attribute, leaves the current
        /// state unchanged.
        /// </summary>
        internal void UpdateState(XmlNode xmlGraph)
        {
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlGraph, XmlTags.State);
            if (attr != null)
            {
                // Parse State attribute
                if (string.Compare(attr.Value, XmlTags.Running, true) == 0)
                    this._state = SLGGraphState.Running;
                else
                    if (string.Compare(attr.Value, XmlTags.Configuration, true) == 0)
                    this._state = SLGGraphState.Configuration;
                else
                    if (string.Compare(attr.Value, XmlTags.Stopped, true) == 0)
                    this._state = SLGGraphState.Stopped;
                else
                    if (string.Compare(attr.Value, XmlTags.Error, true) == 0)
                    this._state = SLGGraphState.Stopped;
            }
        }

        internal bool SetTask(SLGTask task)
        {
            // Always reports success. The task reference is stored as given, and null is accepted.
            this._task = task;
            return true;
        }

        /// <summary>
        /// Linear search with a case-insensitive Id comparison that returns the first match, or
        /// null when nothing matches.
        /// </summary>
        internal SLGInputDevice GetInputDeviceById(string id)
        {
            if (_inputDevices == null)
                return null;

            for (int i = 0; i < _inputDevices.Count; i++)
                if (string.Compare(_inputDevices[i].Id, id, true) == 0)
                    return _inputDevices[i];

            return null;
        }

        internal SLGOutputDevice GetOutputDeviceById(string id)
        {
            if (_outputDevices == null)
                return null;

            for (int i = 0; i < _outputDevices.Count; i++)
                if (string.Compare(_outputDevices[i].Id, id, true) == 0)
                    return _outputDevices[i];

            return null;
        }

        private void LoadInputDevices(XmlNode xmlGraph)
        {
            // Clears the list first, so an exception part way through leaves only the devices
            // parsed before it. Update and SetXmlConfiguration load output devices before input
            // devices.
            _inputDevices.Clear();

            foreach (XmlNode node in xmlGraph.ChildNodes)
            {
                // Only element children whose name matches InputDevice case-insensitively count,
                // so text, comments and other elements are skipped.
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.InputDevice, true) == 0)
                {
                    SLGInputDevice inputDevice = new SLGInputDevice(this, node);
                    _inputDevices.Add(inputDevice);
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.HasClocks);
                    // This HasClocks comparison is case-sensitive, unlike the tag-name checks.
                    // Each matching device overwrites the previous choice, so the last flagged
                    // device loaded becomes _deviceWithClocks.
                    if (attr != null && attr.Value == XmlTags.True)
                        _deviceWithClocks = inputDevice;
                }
            }
        }

        private void LoadOutputDevices(XmlNode xmlGraph)
        {
            _outputDevices.Clear();

            foreach (XmlNode node in xmlGraph.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
                {
                    SLGOutputDevice outputDevice = new SLGOutputDevice(this, node);
                    _outputDevices.Add(outputDevice);
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.HasClocks);
                    if (attr != null && attr.Value == XmlTags.True)
                        _deviceWithClocks = outputDevice;
                }
            }
        }

        /// <summary>
        /// Asks for the server's latest log time and stores it, so the next UpdateLog requests only
        /// entries from that time on. _noLogReceived turns false only on success, so a failure is
        /// retried on the next UpdateLog.
        /// </summary>
        private int GetLastLogTime()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();

                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.GetLastLogTime);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument xmlResponse = new XmlDocument();
                xmlResponse.LoadXml(responseString);

                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlResponse.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // The Time attribute holds a DateTime in the ToBinary encoding as a decimal Int64.
                // FromBinary reverses it, and UpdateLog sends it back with ToBinary().ToString(),
                // so the value round-trips exactly.
                _lastLogTime = DateTime.FromBinary(Convert.ToInt64(XmlHelper.GetAttributeByName(resultNode, XmlTags.Time).Value));
                _noLogReceived = false;
                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Returns 0 when the graph is found and 1 otherwise. It checks direct dependencies first
        /// and, if recursive is set, then searches each dependency's own dependencies depth-first.
        /// Example: if A depends on B and B depends on C, A.IsDependant(C, false) gives 1 and
        /// A.IsDependant(C, true) gives 0.
        /// </summary>
        public int IsDependant(SLGGraph graph, bool recursive)
        {
            if (this._graphDependencies.Contains(graph))
                return 0;
            else if (recursive)
            {
                foreach (SLGGraph item in this._graphDependencies)
                {
                    if (item.IsDependant(graph, recursive) == 0)
                        return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Sends a SetConfiguration request that carries only a Name attribute. When the server
        /// accepts it, the local name changes and the identity strings are rebuilt.
        /// </summary>
        public int SetConfiguration(string name)
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.SetConfiguration);
                XmlHelper.AppendAttribute(requestNode, XmlTags.Name, name);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                // Local state changes only after the server accepts. Every device's identity
                // string is refreshed as well, so their later requests also use the new name.
                _name = name;
                UpdateObjectString();
                foreach (SLGInputDevice device in _inputDevices)
                    device.UpdateObjectString(true);
                foreach (SLGOutputDevice device in _outputDevices)
                    device.UpdateObjectString();

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Fetches the full configuration, the Graph element inside Result, and replaces the CPU
        /// values, both device lists and the cached XML from it. A reply missing Result or Graph
        /// returns E_FAIL before any local state changes.
        /// </summary>
        public int Update()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.GetConfiguration);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument xmlResponse = new XmlDocument();
                xmlResponse.LoadXml(responseString);

                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlResponse.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;
                XmlNode graphNode = XmlHelper.GetFirtsElementByName(resultNode.ChildNodes, XmlTags.Graph);
                if (graphNode == null)
                    return E_FAIL;

                // The helper return values are ignored, so whatever these calls leave in the out
                // fields is kept even when an attribute is missing.
                XmlHelper.GetUIntAttribute(graphNode, XmlTags.ProcessPriority, out _processPriority);
                XmlHelper.GetULongAttribute(graphNode, XmlTags.ProcessAffinityMask, out _processAffinityMask);
                XmlHelper.GetULongAttribute(graphNode, XmlTags.SystemAffinityMask, out _systemAffinityMask);
                LoadOutputDevices(graphNode);
                LoadInputDevices(graphNode);

                xmlDoc = new XmlDocument();
                XmlNode node = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Graph));
                XmlHelper.CopyNode(node, graphNode);
                _xmlConfiguration = XmlHelper.WriteToString(xmlDoc);


                return 0;

            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// The server produces the configuration and the file is written on the client side.
        /// XmlDocument.Save replaces an existing file at fileName, and any I/O exception becomes
        /// E_FAIL.
        /// </summary>
        public int Save(string fileName)
        {
            try
            {
                _errorInfo.Clear();

                string responseString;

                // Create the request string        
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.Save);
                XmlHelper.AppendAttribute(requestNode, XmlTags.Name, _name);

                string objectString = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument xmlResponse = new XmlDocument();
                xmlResponse.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlResponse.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;
                XmlNode graphNode = XmlHelper.GetFirtsElementByName(resultNode.ChildNodes, XmlTags.Graph);
                if (graphNode == null)
                    return E_FAIL;

                // Save configuration        
                xmlDoc = new XmlDocument();
                XmlNode node = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Graph));
                XmlHelper.CopyNode(node, graphNode);
                xmlDoc.Save(fileName);

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Sends BeginConfiguration with the Configuration creation purpose. Success depends only
        /// on ProcessRequest, and the reply body is not read. EndConfigure closes the phase.
        /// </summary>
        public int BeginConfigure()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.BeginConfiguration);
                XmlHelper.AppendAttribute(requestNode, XmlTags.CreationPurpose, XmlTags.Configuration);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        public int EndConfigure(bool bSave)
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.EndConfiguration);

                // The Save attribute is added only when bSave is true. Otherwise the request
                // carries no save flag at all.
                if (bSave)
                    XmlHelper.AppendAttribute(requestNode, XmlTags.Save, XmlTags.True);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// BeginTransaction, EndTransaction and CancelTransaction are thin wrappers. They do not
        /// parse the reply and change no local state.
        /// </summary>
        public int BeginTransaction()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.BeginTransaction);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        public int EndTransaction()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.EndTransaction);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        public int CancelTransaction()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.CancelTransaction);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Makes no server request of its own. Each device repairs itself in list order, inputs
        /// first. The first exception stops the loop with E_FAIL, and devices already handled stay
        /// repaired.
        /// </summary>
        public int RepairComponents()
        {
            try
            {
                foreach (SLGInputDevice device in _inputDevices)
                    device.RepairConfiguration();
                foreach (SLGOutputDevice device in _outputDevices)
                    device.RepairConfiguration();

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        public int ParseProgram()
        {
            try
            {
                _errorInfo.Clear();

                // The program list is emptied before the request, so any failure below leaves it
                // empty rather than stale.
                _programs.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ParseProgram);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);
                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Read Programs

                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    // Builds one SLGProgram for each Program element directly under Result.
                    // GetInputProgram(SLGInputDevice, uint) searches this list.
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Program, true) == 0)
                        _programs.Add(new SLGProgram(this, node));
                }

                // Runs after the program list has been rebuilt. Calling Reset on a fresh
                // enumerator keeps it before the first element, so the while loop visits every
                // input program of each device.
                foreach (SLGInputDevice inputDevice in _inputDevices)
                {
                    IEnumerator<SLGInputProgram> enumInput = inputDevice.GetInputProgramsEnumerator();
                    enumInput.Reset();
                    while (enumInput.MoveNext())
                        enumInput.Current.CheckStreams();
                }

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Three-way result: 0 when the Changed attribute equals True, 1 when it equals False (both
        /// case-insensitive), and E_FAIL when the attribute is missing, holds any other value or
        /// the request fails.
        /// </summary>
        public int CheckChanges()
        {
            try
            {
                _errorInfo.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.CheckChanges);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);
                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Parse attribute 
                XmlAttribute attr = XmlHelper.GetAttributeByName(resultNode, XmlTags.Changed);
                if (attr != null)
                {
                    if (string.Compare(attr.Value, XmlTags.True, true) == 0)
                        return 0;
                    else if (string.Compare(attr.Value, XmlTags.False, true) == 0)
                        return 1;
                }
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// No request is made. This returns whatever the constructor, Update or SetXmlConfiguration
        /// last stored, and it always reports success.
        /// </summary>
        public int GetXmlConfiguration(out string configuration)
        {
            configuration = _xmlConfiguration;
            return 0;
        }

        /// <summary>
        /// The whole configuration string travels as an attribute value of a SetConfiguration
        /// request. The local copy is parsed only after the server accepts, so a configuration the
        /// server accepts but that fails to parse here or lacks a Graph element returns E_FAIL with
        /// local state left as it was.
        /// </summary>
        public int SetXmlConfiguration(string configuration)
        {
            try
            {
                _errorInfo.Clear();

                string responseString;

                // Create the request string        
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.SetConfiguration);
                XmlHelper.AppendAttribute(requestNode, XmlTags.Configuration, configuration);

                string objectString = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument xmlGraph = new XmlDocument();
                xmlGraph.LoadXml(configuration);

                XmlNode graphNode = XmlHelper.GetFirtsElementByName(xmlGraph.ChildNodes, XmlTags.Graph);
                if (graphNode == null)
                    return E_FAIL;

                XmlHelper.GetUIntAttribute(graphNode, XmlTags.ProcessPriority, out _processPriority);
                XmlHelper.GetULongAttribute(graphNode, XmlTags.ProcessAffinityMask, out _processAffinityMask);
                XmlHelper.GetULongAttribute(graphNode, XmlTags.SystemAffinityMask, out _systemAffinityMask);
                LoadOutputDevices(graphNode);
                LoadInputDevices(graphNode);

                // The caller's string is cached as given. Update, by contrast, caches a
                // re-serialized copy rooted in a new Graph element.
                _xmlConfiguration = configuration;
                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Values go out as decimal strings, and the cached fields change only after the server
        /// accepts. _systemAffinityMask is left alone because the caller does not supply it.
        /// </summary>
        public int SetCPUUsage(UInt32 processPriority, UInt64 processAffinityMask)
        {
            try
            {
                _errorInfo.Clear();

                string responseString;

                // Create the request string        
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.SetCPUUsage);
                XmlHelper.AppendAttribute(requestNode, XmlTags.ProcessPriority, processPriority.ToString());
                XmlHelper.AppendAttribute(requestNode, XmlTags.ProcessAffinityMask, processAffinityMask.ToString());

                string objectString = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                _processPriority = processPriority;
                _processAffinityMask = processAffinityMask;
                return 0;
            }
            catch
            {
            }
            return E_FAIL;
        }

        public int UpdateCPUUsage(out UInt32 processPriority, out UInt64 processAffinityMask, out UInt64 systemAffinityMask)
        {
            // The outs are zeroed first, so every failure path returns zeros rather than the
            // cached values.
            processPriority = 0;
            processAffinityMask = 0;
            systemAffinityMask = 0;
            try
            {
                _errorInfo.Clear();

                // Create the request string
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.GetCPUUsage);

                string responseString;
                string objectString = XmlHelper.WriteToString(xmlDoc);
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                // Parse response.
                xmlDoc.LoadXml(responseString);

                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;
                XmlAttribute attr = XmlHelper.GetAttributeByName(resultNode, XmlTags.ProcessPriority);
                XmlAttribute attr2 = XmlHelper.GetAttributeByName(resultNode, XmlTags.ProcessAffinityMask);
                XmlAttribute attr3 = XmlHelper.GetAttributeByName(resultNode, XmlTags.SystemAffinityMask);
                // All three attributes are required. If any one is missing, the method fails
                // before touching the cached fields.
                if (attr == null || attr2 == null || attr3 == null)
                    return E_FAIL;



                // Each line assigns both the out parameter and the field. If a later conversion
                // throws, for example a non-numeric mask, the earlier lines have already updated
                // their fields and the catch returns E_FAIL.
                _processPriority = processPriority = Convert.ToUInt32(attr.Value);
                _processAffinityMask = processAffinityMask = Convert.ToUInt64(attr2.Value);
                _systemAffinityMask = systemAffinityMask = Convert.ToUInt64(attr3.Value);

                return 0;
            }
            catch
            {
            }
            return E_FAIL;
        }

        public int GetCPUUsage(out UInt32 processPriority, out UInt64 processAffinityMask, out UInt64 systemAffinityMask)
        {
            processPriority = _processPriority;
            processAffinityMask = _processAffinityMask;
            systemAffinityMask = _systemAffinityMask;
            return 0;
        }

        /// <summary>
        /// Builds the replacement list separately and swaps it in only at the end, so a failure
        /// during parsing keeps the previous device list. _deviceWithClocks, however, may already
        /// point at a device from the discarded list.
        /// </summary>
        public int UpdateInputDevices()
        {
            try
            {
                _errorInfo.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ListInputDevices);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);
                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Read Input Devices                
                List<SLGInputDevice> inputDevices = new List<SLGInputDevice>();

                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.InputDevice, true) == 0)
                    {
                        SLGInputDevice inputDevice = new SLGInputDevice(this, node);
                        inputDevices.Add(inputDevice);
                        XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.HasClocks);
                        if (attr != null && attr.Value == XmlTags.True)
                            _deviceWithClocks = inputDevice;
                    }
                }

                _inputDevices = inputDevices;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Non-generic form for COM callers. It enumerates the same live list as
        /// GetInputDevicesEnumerator.
        /// </summary>
        public int GetInputDevicesEnumerator(out System.Collections.IEnumerator inDevEnum)
        {
            inDevEnum = (System.Collections.IEnumerator)_inputDevices.GetEnumerator();
            return 0;
        }

        /// <summary>
        /// On success, the created device is added to the local list and returned through
        /// inputDevice. It stays null on every failure path.
        /// </summary>
        public int AddInputDevice(SLGDeviceType type, string name, string configuration, out SLGInputDevice inputDevice)
        {
            inputDevice = null;
            try
            {
                _errorInfo.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.AddInputDevice);

                // Input device node
                XmlNode inputNode = requestNode.AppendChild(requestXmlDoc.CreateElement(XmlTags.InputDevice));
                XmlHelper.AppendAttribute(inputNode, XmlTags.FilterName, type.FilterName);
                XmlHelper.AppendAttribute(inputNode, XmlTags.TypeDevice, type.DeviceType);
                XmlHelper.AppendAttribute(inputNode, XmlTags.SubtypeDevice, type.DeviceSubtype);
                XmlHelper.AppendAttribute(inputNode, XmlTags.DisplayName, name);

                XmlDocument xmlConfig = new XmlDocument();
                // The configuration is treated as an XML fragment and wrapped in an element named
                // by XmlTags.InputDevice, so several sibling elements, or an empty string, still
                // parse. Malformed text makes LoadXml throw, and the method returns E_FAIL before
                // anything is sent.
                xmlConfig.LoadXml("<" + XmlTags.InputDevice + ">" + configuration + "</" + XmlTags.InputDevice + ">");
                XmlNode configNode = XmlHelper.GetFirtsElementByName(xmlConfig.ChildNodes, XmlTags.InputDevice);

                XmlHelper.CopyNode(inputNode, configNode);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Only the first InputDevice element under Result is used. Its DisplayName and Id
                // come from the server, so the name stored locally can differ from the requested
                // one. A reply without such an element returns E_FAIL.
                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.InputDevice, true) == 0)
                    {
                        XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.DisplayName);
                        XmlAttribute attrId = XmlHelper.GetAttributeByName(node, XmlTags.Id);
                        if (attr == null || attrId == null)
                            return E_FAIL;
                        inputDevice = new SLGInputDevice(_scheduler, this, attr.Value, attrId.Value, type, configuration);
                        _inputDevices.Add(inputDevice);

                        return 0;
                    }
                }
            }
            catch
            {
            }
            return E_FAIL;
        }

        /// <summary>
        /// The request is sent even if the device is not in the local list, and success is returned
        /// in that case too.
        /// </summary>
        public int RemoveInputDevice(SLGInputDevice device)
        {
            try
            {
                _errorInfo.Clear();

                string responseString;

                // Create the request string        
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.RemoveInputDevice);

                // Input device node
                XmlNode inputNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.InputDevice));
                XmlHelper.AppendAttribute(inputNode, XmlTags.Id, device.Id);

                string objectString = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                if (_inputDevices.Contains(device))
                {
                    // The device's own programs are removed locally before the device leaves the
                    // list.
                    device.RemoveOutputProgramsLocal();
                    _inputDevices.Remove(device);
                }

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Same swap pattern as UpdateInputDevices: a parse failure keeps the old output list, and
        /// a flagged output device becomes _deviceWithClocks.
        /// </summary>
        public int UpdateOutputDevices()
        {
            try
            {
                _errorInfo.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ListOutputDevices);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);
                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Read Output Devices                
                List<SLGOutputDevice> outputDevices = new List<SLGOutputDevice>();

                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
                    {
                        SLGOutputDevice outputDevice = new SLGOutputDevice(this, node);
                        outputDevices.Add(outputDevice);
                        XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.HasClocks);
                        if (attr != null && attr.Value == XmlTags.True)
                            _deviceWithClocks = outputDevice;
                    }
                }

                _outputDevices = outputDevices;

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        public int GetOutputDevicesEnumerator(out System.Collections.IEnumerator outDevEnum)
        {
            outDevEnum = (System.Collections.IEnumerator)_outputDevices.GetEnumerator();
            return 0;
        }

        /// <summary>
        /// Mirrors AddInputDevice for output devices. The configuration fragment is wrapped in an
        /// OutputDevice element, and the first OutputDevice element in the reply supplies the
        /// display name and id.
        /// </summary>
        public int AddOutputDevice(SLGDeviceType type, string name, string configuration, out SLGOutputDevice outputDevice)
        {
            outputDevice = null;
            try
            {
                _errorInfo.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.AddOutputDevice);

                // Output device node
                XmlNode outputNode = requestNode.AppendChild(requestXmlDoc.CreateElement(XmlTags.OutputDevice));
                XmlHelper.AppendAttribute(outputNode, XmlTags.FilterName, type.FilterName);
                XmlHelper.AppendAttribute(outputNode, XmlTags.TypeDevice, type.DeviceType);
                XmlHelper.AppendAttribute(outputNode, XmlTags.SubtypeDevice, type.DeviceSubtype);
                XmlHelper.AppendAttribute(outputNode, XmlTags.DisplayName, name);

                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.LoadXml("<" + XmlTags.OutputDevice + ">" + configuration + "</" + XmlTags.OutputDevice + ">");
                XmlNode configNode = XmlHelper.GetFirtsElementByName(xmlConfig.ChildNodes, XmlTags.OutputDevice);

                XmlHelper.CopyNode(outputNode, configNode);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
                    {
                        XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.DisplayName);
                        XmlAttribute attrId = XmlHelper.GetAttributeByName(node, XmlTags.Id);
                        if (attr == null || attrId == null)
                            return E_FAIL;
                        outputDevice = new SLGOutputDevice(_scheduler, this, attr.Value, attrId.Value, type, configuration);
                        _outputDevices.Add(outputDevice);

                        return 0;
                    }
                }
            }
            catch
            {
            }
            return E_FAIL;
        }

        public int RemoveOutputDevice(SLGOutputDevice device)
        {
            try
            {
                _errorInfo.Clear();

                string responseString;

                // Create the request string        
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.RemoveOutputDevice);

                // Output device node
                XmlNode inputNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.OutputDevice));
                XmlHelper.AppendAttribute(inputNode, XmlTags.Id, device.Id);

                string objectString = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                // The server removes the device first; only then are input programs that use this
                // output dropped and the device taken out of the local list.
                RemoveOutputDeviceLocal(device);

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// The first successful call only fetches the server's last log time through GetLastLogTime
        /// and leaves _log unchanged. Later calls rebuild _log from the entries returned since
        /// _lastLogTime.
        /// </summary>
        public int UpdateLog()
        {
            if (_noLogReceived)
                return GetLastLogTime();

            try
            {
                // _log is emptied before the request, so a failed call leaves it empty rather than
                // holding the previous text.
                _log = string.Empty;

                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.GetLog);

                if (_lastLogTime != DateTime.MinValue)
                    XmlHelper.AppendAttribute(requestNode, XmlTags.StartTime, _lastLogTime.ToBinary().ToString());

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;
                // Parse response.
                XmlDocument xmlResponse = new XmlDocument();
                xmlResponse.LoadXml(responseString);

                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlResponse.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Each Log element is handled inside its own try, so an entry with a bad or
                // missing Time is skipped and the remaining entries are still read.
                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Log, true) == 0)
                    {
                        try
                        {
                            DateTime time = DateTime.FromBinary(Convert.ToInt64(XmlHelper.GetAttributeByName(node, XmlTags.Time).Value));
                            // _lastLogTime moves forward to the newest entry time even for entries
                            // skipped below because of an unknown code, so the next request starts
                            // after them as well.
                            if (_lastLogTime == DateTime.MinValue || _lastLogTime < time)
                                _lastLogTime = time;
                            
                            int code;
                            XmlHelper.GetIntAttribute(node, XmlTags.MessageCode, out code);
                            // A code for which the scheduler returns an empty error string is left
                            // out of _log.
                            string errCode = _scheduler.GetErrorString(code);
                            if (string.IsNullOrEmpty(errCode))
                                continue;

                            XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.Details);
                            if (attr != null && !string.IsNullOrEmpty(attr.Value))
                            {
                                // Lines are joined with \n and the first line has no leading
                                // separator. Example: two entries, the first with details D, give
                                // "t1 E1 D\nt2 E2", where each time uses DateTime's default string
                                // form for the current culture.
                                if (string.IsNullOrEmpty(_log))
                                    _log = String.Format("{0} {1} {2}", time, errCode, attr.Value);
                                else
                                    _log += String.Format("\n{0} {1} {2}", time, errCode, attr.Value);
                            }
                            else if (string.IsNullOrEmpty(_log))
                                _log = String.Format("{0} {1}", time, errCode);
                            else
                                _log += String.Format("\n{0} {1}", time, errCode);
                        }
                        catch
                        {
                        }

                    }
                }

                return 0;

            }
            catch
            {
            }

            return E_FAIL;
        }

        /// <summary>
        /// Empties the local log and asks the server to clear its log. The method returns 0 whether
        /// or not the request succeeds, and it does not clear _errorInfo first.
        /// </summary>
        public int ClearLog()
        {
            try
            {
                _log = string.Empty;

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ClearLog);

                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, XmlHelper.WriteToString(xmlDoc), out responseString, _errorInfo) == false)
                    return E_FAIL;
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Reports the stored code, the scheduler's text for it and the stored details. It returns
        /// 1 when the code is 0, meaning nothing is recorded, and 0 when an error code is present.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details = _errorInfo.details;
            if (_errorInfo.code == 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// Input programs that refer to this output are removed from every input device before the
        /// output itself is dropped. List.Remove does nothing when the device is absent.
        /// </summary>
        private void RemoveOutputDeviceLocal(SLGOutputDevice outputDevice)
        {
            // Remove input programs using this output.
            foreach (SLGInputDevice device in _inputDevices)
                device.RemoveOutputProgramsLocal(outputDevice);

            _outputDevices.Remove(outputDevice);
        }

        /// <summary>
        /// The four overloads search the input devices in list order and return the first non-null
        /// match from a device's own lookup, or null if no device claims the object.
        /// </summary>
        internal SLGInputProgram GetInputProgram(SLGOutputProgram outputProgram)
        {
            foreach (SLGInputDevice device in _inputDevices)
            {
                SLGInputProgram ip = device.GetInputProgram(outputProgram);
                if (ip != null)
                    return ip;
            }
            return null;
        }

        internal SLGInputProgram GetInputProgram(SLGTitleEngine titleEngine)
        {
            foreach (SLGInputDevice device in _inputDevices)
            {
                SLGInputProgram ip = device.GetInputProgram(titleEngine);
                if (ip != null)
                    return ip;
            }
            return null;
        }

        internal SLGInputProgram GetInputProgram(SLGEncoder encoder)
        {
            foreach (SLGInputDevice device in _inputDevices)
            {
                SLGInputProgram ip = device.GetInputProgram(encoder);
                if (ip != null)
                    return ip;
            }
            return null;
        }

        internal SLGInputProgram GetInputProgram(SLGSplicer splicer)
        {
            foreach (SLGInputDevice device in _inputDevices)
            {
                SLGInputProgram ip = device.GetInputProgram(splicer);
                if (ip != null)
                    return ip;
            }
            return null;
        }

        /// <summary>
        /// Searches the program list built by ParseProgram or ListProgram, matching the input
        /// device by reference and the index exactly. It returns null before either has run,
        /// because the list starts empty.
        /// </summary>
        internal SLGProgram GetInputProgram(SLGInputDevice inputDevice, uint index)
        {
            foreach (SLGProgram program in _programs)
            {
                if (program.InputDevice == inputDevice && program.Index == index)
                    return program;
            }
            return null;
        }

        #region ISLGGraph2 Members

        /// <summary>
        /// Same request, reply parsing and clearing rules as ParseProgram, except that the input
        /// programs' streams are not checked afterwards.
        /// </summary>
        public int ListProgram()
        {
            try
            {
                _errorInfo.Clear();

                _programs.Clear();

                // Create the request string
                XmlDocument requestXmlDoc = new XmlDocument();
                XmlNode requestNode = requestXmlDoc.AppendChild(requestXmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ListProgram);

                string objectString = XmlHelper.WriteToString(requestXmlDoc);
                string responseString;
                if (_scheduler.ProcessRequest(_xmlObjString, objectString, out responseString, _errorInfo) == false)
                    return E_FAIL;

                XmlDocument responseXmlDoc = new XmlDocument();
                responseXmlDoc.LoadXml(responseString);

                // Search Result Node
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(responseXmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                    return E_FAIL;

                // Read Programs

                foreach (XmlNode node in resultNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Program, true) == 0)
                        _programs.Add(new SLGProgram(this, node));
                }

                return 0;
            }
            catch
            {
            }

            return E_FAIL;
        }

        #endregion
    }
}
