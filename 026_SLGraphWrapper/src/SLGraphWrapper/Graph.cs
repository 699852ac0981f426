/*
 * Wraps one named processing graph held by the SLGraph COM library. It builds the graph and its
 * input and output devices from an XML description, then answers XML service requests against it.
 * LoadConfiguration is the entry point: it stores a copy of the description and creates the COM
 * graph, then loads the devices, and for a running graph it adds licences, parses the input
 * streams, wires up components and starts the graph. ProcessRequest runs each later request under
 * one lock and sends it by name to a handler; most handlers accept only one creation purpose,
 * fetch the COM graph again by GraphName and release every COM reference they obtain. Transactions
 * snapshot the configuration so CancelTransaction can delete and rebuild the graph, and
 * CheckChanges compares the live configuration with the copy taken at load time.
 */
using System;
using System.Xml;
using System.Collections;
using System.Text;
using SLGraphServiceLib;
using SLGraphInstanceLib;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Linq;
using System.Threading;
using EventLog = System.Diagnostics.EventLog;

namespace SLGraphWrapper
{
    /// <summary>
    /// Holds the device lists, licence counters and transaction state for a single graph. All
    /// access to the COM side goes through GraphName, so the name set by LoadConfiguration must be
    /// in place before any request handler runs.
    /// </summary>
    internal class Graph
    {
        #region local types

        /// <summary>
        /// Class modelling the handler for service request
        /// </summary>
        private class RequestHandler
        {
            public string Name { get; private set; }
            public RequestProcessingDelegate Function { get; private set; }

            public RequestHandler(string name, RequestProcessingDelegate function)
            {
                Name = name;
                Function = function;
            }
        }

        #endregion

        #region variables

        /// <summary>
        /// Set by BeginTransaction and cleared by EndTransaction or CancelTransaction; while it is
        /// set, a second BeginTransaction is refused and both closing calls are accepted.
        /// </summary>
        private volatile bool _bTransaction;
        /// <summary>
        /// Snapshot taken by BeginTransaction: a "Request" root holding the "Graph" element that
        /// GetConfiguration wrote, which CancelTransaction reloads.
        /// </summary>
        private XmlDocument _xmlTransactionDoc;
        /// <summary>
        /// Serialized copy of the "Graph" element given to LoadConfiguration; CheckChanges parses
        /// it back and compares it with the configuration the devices report now.
        /// </summary>
        private string _initialConfiguration;
        /// <summary>
        /// Per-type component counters. LoadConfiguration resets them to zero, the Add methods
        /// below raise them one at a time, and LoadComponents counts each back down to zero with
        /// one AddLicence call per unit.
        /// </summary>
        private uint _cSDTitleEngines;
        private uint _cHDTitleEngines;
        private uint _cMPEG2Encoders;
        private uint _cAVCEncoders;
        private uint _cHEVCEncoders;
        private uint _cAVCIntelQSEncoders;
        private uint _cMPEG2IntelQSEncoders;
        private uint _cHEVCIntelQSEncoders;
        private uint _cHEVCNVIDIAEncoders;
        private uint _cAVCBCEncoders;
        private uint _cSplicers;
        private uint _cAVCNVIDIAEncoder;


        /// <summary>
        /// Devices in load order; every lookup below returns the first match, so load order decides
        /// which device wins when ids repeat.
        /// </summary>
        private readonly List<InputDevice> _inputDevices = new List<InputDevice>();
        private readonly List<OutputDevice> _outputDevices = new List<OutputDevice>();
        /// <summary>
        /// Dispatch table filled once in the constructor, with one entry per request name.
        /// </summary>
        private readonly List<RequestHandler> _requestHandlers = new List<RequestHandler>();
        /// <summary>
        /// Held for the whole of ProcessRequest, so no two request handlers run at the same time on
        /// the same Graph instance.
        /// </summary>
        private readonly object _configurationLock = new object();
        /// <summary>
        /// Number of 100 ms polls that ParseProgram waits for the parser; 100 polls is about 10
        /// seconds, and the constructor may replace it with a value from the registry.
        /// </summary>
        private readonly int _parsingLoopCount = 100;

        #endregion

        #region public variables

        /// <summary>
        /// A new value for each instance, so two Graph objects with the same GraphName still have
        /// different ids.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public string GraphName { get; private set; }
        public GraphManager GraphManager { get; }
        public string OwnerSessionId { get; }
        /// <summary>
        /// Fixed at construction; each request handler compares it against Running or Check to
        /// decide whether it applies.
        /// </summary>
        public GraphCreationPurpose CreationPurporse { get; }
        /// <summary>
        /// The last loaded device whose XML carries HasClocks="True"; typed as object because it
        /// may hold an InputDevice or an OutputDevice.
        /// </summary>
        public object DeviceWithClocks { get; set; }

        #endregion

        #region construction

        /// <summary>
        /// Registers the request handlers and sets the parser wait from the "Timeout" registry
        /// value. The value is read in seconds from the 64-bit registry view, even when the process
        /// runs as 32-bit.
        /// </summary>
        public Graph(GraphManager graphManager, string ownerSessionId, GraphCreationPurpose purpose)
        {
            GraphManager = graphManager;
            OwnerSessionId = ownerSessionId;
            CreationPurporse = purpose;

            _requestHandlers.Add(new RequestHandler("GetConfiguration", GetConfiguration));
            _requestHandlers.Add(new RequestHandler("Stop", Stop));
            _requestHandlers.Add(new RequestHandler("GetState", GetState));

            _requestHandlers.Add(new RequestHandler("ListInputDevices", ListInputDevices));
            _requestHandlers.Add(new RequestHandler("AddInputDevice", AddInputDevice));
            _requestHandlers.Add(new RequestHandler("RemoveInputDevice", RemoveInputDevice));

            _requestHandlers.Add(new RequestHandler("ListOutputDevices", ListOutputDevices));
            _requestHandlers.Add(new RequestHandler("AddOutputDevice", AddOutputDevice));
            _requestHandlers.Add(new RequestHandler("RemoveOutputDevice", RemoveOutputDevice));

            _requestHandlers.Add(new RequestHandler("ListProgram", ListProgram));
            _requestHandlers.Add(new RequestHandler("ParseProgram", ParseProgram));

            _requestHandlers.Add(new RequestHandler("GetCPUUsage", GetCPUUsage));
            _requestHandlers.Add(new RequestHandler("SetCPUUsage", SetCPUUsage));

            _requestHandlers.Add(new RequestHandler("BeginTransaction", BeginTransaction));
            _requestHandlers.Add(new RequestHandler("EndTransaction", EndTransaction));
            _requestHandlers.Add(new RequestHandler("CancelTransaction", CancelTransaction));

            _requestHandlers.Add(new RequestHandler("CheckChanges", CheckChanges));

            try
            {
                // The stored value is in seconds; for example "10" gives 10 * 1000 / 100 = 100
                // polls of 100 ms each.
                string timeout = Read64bitRegistryFrom32bitApp.RegistryWOW6432.GetRegKey64(Read64bitRegistryFrom32bitApp.RegHive.HKEY_LOCAL_MACHINE, "Software\\PrivaDor-NSK\\SLGraphWrapper", "Timeout");

                if (string.IsNullOrEmpty(timeout))
                {
                    // When no value is stored, a default of "10" is written back for later runs; a
                    // failure to write it is ignored.
                    try
                    {
                        Read64bitRegistryFrom32bitApp.RegistryWOW6432.SetRegKey64(Read64bitRegistryFrom32bitApp.RegHive.HKEY_LOCAL_MACHINE, "Software\\PrivaDor-NSK\\SLGraphWrapper", Read64bitRegistryFrom32bitApp.RegSAM.WOW64_64Key, "Timeout", "10");
                    }
                    catch
                    {
                    }
                }
                int iTimeout = int.Parse(timeout);

                // Integer arithmetic: "3" gives 3000 / 100 = 30 polls. A zero or negative value
                // gives a count at or below zero, so ParseProgram checks readiness without
                // waiting.
                _parsingLoopCount = iTimeout * 1000 / 100;
            }
            catch
            {
                // Any failure while reading or parsing the value sets 100 polls, about 10 seconds.
                _parsingLoopCount = 100;
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// These methods are internal, so the rest of this assembly can call them. Each call raises
        /// one counter, and LoadComponents later spends that unit as one AddLicence call for the
        /// matching licence type.
        /// </summary>
        internal void AddSDTitleEngine()
        {
            _cSDTitleEngines++;
        }

        internal void AddHDTitleEngine()
        {
            _cHDTitleEngines++;
        }

        internal void AddMPEG2Encoder()
        {
            _cMPEG2Encoders++;
        }

        internal void AddAVCEncoder()
        {
            _cAVCEncoders++;
        }

        internal void AddHEVCEncoder()
        {
            _cHEVCEncoders++;
        }

        internal void AddAVCIntelQSEncoder()
        {
            _cAVCIntelQSEncoders++;
        }

        internal void AddMPEG2IntelQSEncoder()
        {
            _cMPEG2IntelQSEncoders++;
        }

        internal void AddHEVCIntelQSEncoder()
        {
            _cHEVCIntelQSEncoders++;
        }

        internal void AddAVCBCEncoder()
        {
            _cAVCBCEncoders++;
        }

        internal void AddHEVCNVIDIAEncoder()
        {
            _cHEVCNVIDIAEncoders++;
        }

        internal void AddSplicer()
        {
            _cSplicers++;
        }

        internal void AddAVCNVIDIAEncoder()
        {
            _cAVCNVIDIAEncoder++;
        }

        /// <summary>
        /// Builds the COM graph from a "Graph" element. On success it adds a ProcessId attribute to
        /// xmlResult when available; on failure it writes an error description. It returns false
        /// when the Name attribute is missing or any step throws. It does not clear the device
        /// lists, so a reload must empty them first, as CancelTransaction does.
        /// </summary>
        public bool LoadConfiguration(XmlNode xmlGraph, XmlNode xmlResult)
        {
            // The counters are reset before the devices load, so counts from an earlier load
            // cannot add extra licences to this one.
            _cSDTitleEngines = 0;
            _cHDTitleEngines = 0;
            _cMPEG2Encoders = 0;
            _cAVCEncoders = 0;
            _cHEVCEncoders = 0;
            _cMPEG2IntelQSEncoders = 0;
            _cAVCIntelQSEncoders = 0;
            _cHEVCIntelQSEncoders = 0;
            _cHEVCNVIDIAEncoders = 0;
            _cAVCBCEncoders = 0;
            _cSplicers = 0;
            _cAVCNVIDIAEncoder = 0;

            ISLGraph slGraph = null;
            // The manager is created before the try so the finally block can always release it.
            SLGraphMgr slGraphMgr = new SLGraphMgr();
            try
            {
                XmlAttribute attr = XmlHelper.GetAttributeByName(xmlGraph, "Name");
                if (attr == null)
                {
                    // Returns before any COM graph is created, and GraphName keeps its earlier
                    // value.
                    return false;
                }
                GraphName = attr.Value;

                // save initial configuration without special characters, which may cause error at XmlDocument.LoadXml
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlGraphNode = xmlDoc.AppendChild(xmlDoc.CreateElement("Graph"));
                XmlHelper.CopyNode(xmlDoc, xmlGraphNode, xmlGraph);
                // The copy is made from the incoming XML before the COM graph exists; CheckChanges
                // later compares against exactly this text.
                _initialConfiguration = XmlHelper.WriteToString(xmlDoc);

                // The graph is registered under GraphName; every later handler finds it again by
                // this name instead of keeping a reference.
                slGraph = slGraphMgr.CreateGraphByName(GraphName) as ISLGraph;

                // Applies the optional ProcessPriority and ProcessAffinityMask attributes found on
                // the Graph element itself.
                SetCPUUsage(xmlGraph, slGraph as ISLAffinityMaskEx);

                if (CreationPurporse == GraphCreationPurpose.Running)
                {
                    // create output devices connected to running graph (because of output function graph.Concat(two input graph) can be invoked with no data filters)
                    LoadOutputDevices(xmlGraph, slGraph);
                }
                else
                {
                    // create output devices not connected to running graph in order to delete output function graph.Concat(two input graph)
                    LoadOutputDevices(xmlGraph);
                }
                // Input devices load after output devices, so when devices of both kinds carry
                // HasClocks="True", an input device ends up in DeviceWithClocks.
                LoadInputDevices(xmlGraph, slGraph);

                if (CreationPurporse == GraphCreationPurpose.Running)
                {
                    // Only a running graph gets licences, parsed streams, components and a start;
                    // a graph of any other purpose is left unstarted.
                    LoadComponents(slGraph);
                }

                // The process id is reported only when the graph exposes ISLSystemInfo; otherwise
                // the result has no ProcessId attribute.
                ISLSystemInfo iSys = slGraph as ISLSystemInfo;
                if (iSys != null)
                {
                    uint pid = iSys.GetCurrentProcessId();

                    XmlHelper.AppendAttribute(xmlResult, "ProcessId", pid.ToString());
                }

            }
            catch (Exception e)
            {
                // Error code 4 marks a failed load; the exception message is copied into the
                // result as it is.
                XmlHelper.AddErrorDescription(xmlResult, 4, e.Message);

				if (slGraphMgr != null && slGraph != null)
				{
					// A graph that was created but failed part-way is deleted, so a retry under
					// the same name does not find a half-built graph.
					slGraphMgr.DeleteGraph(slGraph);
				}

                return false;
            }
            finally
            {
                if (slGraph != null)
                {
                    // Only this method's references are released; unless it was deleted above, the
                    // graph stays held by the manager under GraphName.
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
            }

            return true;
        }

        /// <summary>
        /// Adds licences for the counted components and parses the input streams. It then passes
        /// component enumerators to each input device and finally starts the graph. It throws if
        /// the stream check of any input device fails.
        /// </summary>
        private void LoadComponents(ISLGraph slGraph)
        {
            SLLicenceMgr slLicenceMgr = new SLLicenceMgr();
            try
            {
                // add licences except necessary input objects
                int countLicences = slLicenceMgr.GetCountLicence();
                // For each licence type, only the first matching licence in the manager's list is
                // used. Its case adds it once per counted unit and leaves the counter at zero, so
                // a later licence of the same type adds nothing; for example, two SD title engines
                // add the first TL_TitleEngine licence twice.
                for (int i = 0; i < countLicences; i++)
                {
                    ISLLicence islLicence = slLicenceMgr.GetLicenceByIndex(i);
                    try
                    {
                        // Licence types without a case are skipped and leave every counter
                        // unchanged.
                        switch (islLicence.GetLicenceType())
                        {
                            case SLTypeLicence.TL_TitleEngine:
                                if (_cSDTitleEngines > 0)
                                {
                                    while (_cSDTitleEngines > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cSDTitleEngines--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_TitleEngineHD:
                                if (_cHDTitleEngines > 0)
                                {
                                    while (_cHDTitleEngines > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cHDTitleEngines--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_MPEG2:
                                if (_cMPEG2Encoders > 0)
                                {
                                    while (_cMPEG2Encoders > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cMPEG2Encoders--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_AVC:
                                if (_cAVCEncoders > 0)
                                {
                                    while (_cAVCEncoders > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cAVCEncoders--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_HEVC:
                                if (_cHEVCEncoders > 0)
                                {
                                    while (_cHEVCEncoders > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cHEVCEncoders--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_MPEG2_Intel_QS:
                                if (_cMPEG2IntelQSEncoders > 0)
                                {
                                    while (_cMPEG2IntelQSEncoders > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cMPEG2IntelQSEncoders--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_AVC_Intel_QS:
                                if (_cAVCIntelQSEncoders > 0)
                                {
                                    while (_cAVCIntelQSEncoders > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cAVCIntelQSEncoders--;
                                    }
                                }
                                break;
                            case SLTypeLicence.TL_HEVC_Intel_QS:
                                if (_cHEVCIntelQSEncoders > 0)
                                {
                                    while (_cHEVCIntelQSEncoders > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cHEVCIntelQSEncoders--;
                                    }
                                }
                                break;
							case SLTypeLicence.TL_AVC_BC:
								if (_cAVCBCEncoders > 0)
								{
									while (_cAVCBCEncoders > 0)
									{
										slGraph.AddLicence(islLicence);
										_cAVCBCEncoders--;
									}
								}
								break;
							case SLTypeLicence.TL_HEVC_NVIDIA_CUDA:
								if (_cHEVCNVIDIAEncoders > 0)
								{
									while (_cHEVCNVIDIAEncoders > 0)
									{
										slGraph.AddLicence(islLicence);
										_cHEVCNVIDIAEncoders--;
									}
								}
								break;
							case SLTypeLicence.TL_Splicer:
                                if (_cSplicers > 0)
                                {
                                    while (_cSplicers > 0)
                                    {
                                        slGraph.AddLicence(islLicence);
                                        _cSplicers--;
                                    }
                                }
                                break;
							case SLTypeLicence.TL_AVC_NVIDIA_CUDA:
								if (_cAVCNVIDIAEncoder > 0)
								{
									while (_cAVCNVIDIAEncoder > 0)
									{
										slGraph.AddLicence(islLicence);
										_cAVCNVIDIAEncoder--;
									}
								}
								break;

                        }
                    }
                    finally
                    {
                        // Each licence is released after its case whether or not AddLicence threw;
                        // an exception still leaves both the loop and the method.
                        if (Marshal.IsComObject(islLicence)) Marshal.ReleaseComObject(islLicence);
                    }
                }
            }
            finally
            {
                if (Marshal.IsComObject(slLicenceMgr)) Marshal.ReleaseComObject(slLicenceMgr);
            }

            bool okParse;
            // Parsing runs after the licences are added and before the components load. Only the
            // stream check result decides whether loading continues; whether the parser became
            // ready within the wait does not.
            ParseProgram(slGraph, out okParse);

            if (okParse == false)
            {
                // LoadConfiguration catches this, reports it with error code 4 and deletes the
                // graph.
                throw new Exception("Some streams were not found.");
            }

            // enumerate components
            SLEnumTitleEngine titleEngineEnumDecode = null;
            // Separate title engine and encoder enumerators are taken for decode and encode use,
            // each reset to its start, and all are passed together to every input device.
            SLEnumTitleEngine titleEngineEnumEncode = null;
            SLEnumEncoder enumEncoderEncode = null;
            SLEnumEncoder enumEncoderDecode = null;
            SLEnumSplicer enumSplicerEncode = null;
            try
            {
                titleEngineEnumDecode = slGraph.GetEnumTitleEngine();
                titleEngineEnumDecode.Reset();

                titleEngineEnumEncode = slGraph.GetEnumTitleEngine();
                titleEngineEnumEncode.Reset();

                enumEncoderEncode = slGraph.GetEnumEncoder();
                enumEncoderEncode.Reset();

                enumEncoderDecode = slGraph.GetEnumEncoder();
                enumEncoderDecode.Reset();

                // The splicer enumerator needs ISLGraph2; without it, each device gets the
                // LoadComponents call that takes no splicers.
                ISLGraph2 iSLGraph2 = slGraph as ISLGraph2;

                if (iSLGraph2 != null)
                {
                    enumSplicerEncode = iSLGraph2.GetEnumSplicer();
                    enumSplicerEncode.Reset();

                    foreach (InputDevice inputDevice in _inputDevices)
                    {
                        inputDevice.LoadComponents2(slGraph, titleEngineEnumDecode, titleEngineEnumEncode,
                                                   enumEncoderEncode, enumEncoderDecode, enumSplicerEncode);
                    }
                }
                else
                {
                    foreach (InputDevice inputDevice in _inputDevices)
                    {
                        inputDevice.LoadComponents(slGraph, titleEngineEnumDecode, titleEngineEnumEncode,
                                                   enumEncoderEncode, enumEncoderDecode);
                    }
                }
            }
            finally
            {
                // Every enumerator obtained so far is released here, also when a device throws,
                // before the exception reaches LoadConfiguration.
                if (titleEngineEnumDecode != null)
                {
                    if (Marshal.IsComObject(titleEngineEnumDecode)) Marshal.ReleaseComObject(titleEngineEnumDecode);
                }
                if (titleEngineEnumEncode != null)
                {
                    if (Marshal.IsComObject(titleEngineEnumEncode)) Marshal.ReleaseComObject(titleEngineEnumEncode);
                }
                if (enumEncoderEncode != null)
                {
                    if (Marshal.IsComObject(enumEncoderEncode)) Marshal.ReleaseComObject(enumEncoderEncode);
                }
                if (enumEncoderDecode != null)
                {
                    if (Marshal.IsComObject(enumEncoderDecode)) Marshal.ReleaseComObject(enumEncoderDecode);
                }
                if (enumSplicerEncode != null)
                {
                    if (Marshal.IsComObject(enumSplicerEncode)) Marshal.ReleaseComObject(enumSplicerEncode);
                }
            }

            // Start runs only after every device has loaded its components and the enumerators are
            // released; any earlier exception skips it.
            slGraph.Start();
        }

        /// <summary>
        /// Creates an InputDevice for each direct child element named "InputDevice". Text, comments
        /// and other elements are skipped, and nested elements are not searched.
        /// </summary>
        private void LoadInputDevices(XmlNode xmlSection, ISLGraph slGraph)
        {
            foreach (XmlNode xmlInputDevice in xmlSection.ChildNodes)
            {
                if (xmlInputDevice.NodeType != XmlNodeType.Element || xmlInputDevice.Name != "InputDevice")
                {
                    continue;
                }

                InputDevice inputDevice = new InputDevice(this, slGraph, xmlInputDevice);
                _inputDevices.Add(inputDevice);

                XmlAttribute attrHasClocks = XmlHelper.GetAttributeByName(xmlInputDevice, "HasClocks");
                // The comparison is exact and case-sensitive, so a value of "true" does not set
                // the clock device.
                if (attrHasClocks != null && attrHasClocks.Value == "True")
                {
                    DeviceWithClocks = inputDevice;
                }
            }
        }

        /// <summary>
        /// Overload used for graphs that are not running: each device is built without a COM graph,
        /// and a device marked HasClocks="True" becomes DeviceWithClocks.
        /// </summary>
        private void LoadOutputDevices(XmlNode xmlSection)
        {
            foreach (XmlNode xmlOutputDevice in xmlSection.ChildNodes)
            {
                if (xmlOutputDevice.NodeType != XmlNodeType.Element || xmlOutputDevice.Name != "OutputDevice")
                {
                    continue;
                }

                OutputDevice outputDevice = new OutputDevice(this, xmlOutputDevice);
                _outputDevices.Add(outputDevice);

                XmlAttribute attrHasClocks = XmlHelper.GetAttributeByName(xmlOutputDevice, "HasClocks");
                if (attrHasClocks != null && attrHasClocks.Value == "True")
                {
                    DeviceWithClocks = outputDevice;
                }
            }
        }

        /// <summary>
        /// Overload used for running graphs: each device is built against slGraph, and this
        /// overload does not read HasClocks.
        /// </summary>
        private void LoadOutputDevices(XmlNode xmlSection, ISLGraph slGraph)
        {
            foreach (XmlNode xmlOutputDevice in xmlSection.ChildNodes)
            {
                if (xmlOutputDevice.NodeType != XmlNodeType.Element || xmlOutputDevice.Name != "OutputDevice")
                {
                    continue;
                }

                OutputDevice outputDevice = new OutputDevice(this, slGraph, xmlOutputDevice);
                _outputDevices.Add(outputDevice);
            }
        }

        /// <summary>
        /// Linear search by COM class id; ListPrograms uses it to map a program's input device back
        /// to its configured Id.
        /// </summary>
        public InputDevice GetInputDeviceByComponentId(Guid componentId)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                if (inputDevice.ComponentId == componentId)
                {
                    return inputDevice;
                }
            }

            return null;
        }

        /// <summary>
        /// Ids compare case-insensitively under the current culture; the first match in load order
        /// wins, and null means none matched.
        /// </summary>
        public InputDevice GetInputDevice(string id)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                if (string.Compare(inputDevice.Id, id, true) == 0)
                {
                    return inputDevice;
                }
            }

            return null;
        }

        public OutputDevice GetOutputDevice(string id)
        {
            foreach (OutputDevice outputDevice in _outputDevices)
            {
                if (string.Compare(outputDevice.Id, id, true) == 0)
                {
                    return outputDevice;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches every place an output program can sit under an input program, in this order:
        /// the program itself, its title engines and their encoders, its encoders, then its
        /// splicers. Device id and program id both compare case-insensitively, and the first match
        /// is returned, or null if none.
        /// </summary>
        public OutputProgram GetOutputProgramById(string deviceId, string id)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                IEnumerator<InputProgram> inputProgramEnumerator = inputDevice.GetProgramEnumerator();
                inputProgramEnumerator.Reset();
                while (inputProgramEnumerator.MoveNext())
                {
                    IEnumerator<OutputProgram> outputProgramEnumerator = inputProgramEnumerator.Current.GetOutputProgramsEnumerator();
                    outputProgramEnumerator.Reset();
                    while (outputProgramEnumerator.MoveNext())
                    {
                        if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && string.Compare(outputProgramEnumerator.Current.Id, id, true) == 0)
                        {
                            return outputProgramEnumerator.Current;
                        }
                    }

                    // output programs may be in TitleEnginesPrograms and EncodersPrograms
                    IEnumerator<TitleEngine> titleEngineEnumerator = inputProgramEnumerator.Current.GetTitleEnginesEnumerator();
                    titleEngineEnumerator.Reset();
                    while (titleEngineEnumerator.MoveNext())
                    {
                        outputProgramEnumerator = titleEngineEnumerator.Current.GetOutputProgramsEnumerator();
                        outputProgramEnumerator.Reset();
                        while (outputProgramEnumerator.MoveNext())
                        {
                            if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && string.Compare(outputProgramEnumerator.Current.Id, id, true) == 0)
                            {
                                return outputProgramEnumerator.Current;
                            }
                        }
                        IEnumerator<Encoder> encoderEnumerator = titleEngineEnumerator.Current.GetEncodersEnumerator();
                        while (encoderEnumerator.MoveNext())
                        {
                            outputProgramEnumerator = encoderEnumerator.Current.GetOutputProgramsEnumerator();
                            outputProgramEnumerator.Reset();
                            while (outputProgramEnumerator.MoveNext())
                            {
                                if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && string.Compare(outputProgramEnumerator.Current.Id, id, true) == 0)
                                {
                                    return outputProgramEnumerator.Current;
                                }
                            }
                        }
                    }
                    IEnumerator<Encoder> enumEncoder = inputProgramEnumerator.Current.GetEncodersEnumerator();
                    enumEncoder.Reset();
                    while (enumEncoder.MoveNext())
                    {
                        outputProgramEnumerator = enumEncoder.Current.GetOutputProgramsEnumerator();
                        outputProgramEnumerator.Reset();
                        while (outputProgramEnumerator.MoveNext())
                        {
                            if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && string.Compare(outputProgramEnumerator.Current.Id, id, true) == 0)
                            {
                                return outputProgramEnumerator.Current;
                            }
                        }
                    }
                    IEnumerator<Splicer> enumSplicer = inputProgramEnumerator.Current.GetSplicersEnumerator();
                    enumSplicer.Reset();
                    while (enumSplicer.MoveNext())
                    {
                        outputProgramEnumerator = enumSplicer.Current.GetOutputProgramsEnumerator();
                        outputProgramEnumerator.Reset();
                        while (outputProgramEnumerator.MoveNext())
                        {
                            if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && string.Compare(outputProgramEnumerator.Current.Id, id, true) == 0)
                            {
                                return outputProgramEnumerator.Current;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The same walk as GetOutputProgramById, but the program is matched by its numeric Index,
        /// compared exactly, together with the device id.
        /// </summary>
        public OutputProgram GetOutputProgram(string deviceId, uint index)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                IEnumerator<InputProgram> inputProgramEnumerator = inputDevice.GetProgramEnumerator();
                inputProgramEnumerator.Reset();
                while (inputProgramEnumerator.MoveNext())
                {
                    IEnumerator<OutputProgram> outputProgramEnumerator = inputProgramEnumerator.Current.GetOutputProgramsEnumerator();
                    outputProgramEnumerator.Reset();
                    while (outputProgramEnumerator.MoveNext())
                    {
                        if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && outputProgramEnumerator.Current.Index == index)
                        {
                            return outputProgramEnumerator.Current;
                        }
                    }

                    // output programs may be in TitleEnginesPrograms and EncodersPrograms
                    IEnumerator<TitleEngine> titleEngineEnumerator = inputProgramEnumerator.Current.GetTitleEnginesEnumerator();
                    titleEngineEnumerator.Reset();
                    while (titleEngineEnumerator.MoveNext())
                    {
                        outputProgramEnumerator = titleEngineEnumerator.Current.GetOutputProgramsEnumerator();
                        while (outputProgramEnumerator.MoveNext())
                        {
                            if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && outputProgramEnumerator.Current.Index == index)
                            {
                                return outputProgramEnumerator.Current;
                            }
                        }
                        IEnumerator<Encoder> encoderEnumerator = titleEngineEnumerator.Current.GetEncodersEnumerator();
                        encoderEnumerator.Reset();
                        while (encoderEnumerator.MoveNext())
                        {
                            outputProgramEnumerator = encoderEnumerator.Current.GetOutputProgramsEnumerator();
                            outputProgramEnumerator.Reset();
                            while (outputProgramEnumerator.MoveNext())
                            {
                                if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && outputProgramEnumerator.Current.Index == index)
                                {
                                    return outputProgramEnumerator.Current;
                                }
                            }
                        }
                    }
                    IEnumerator<Encoder> enumEncoder = inputProgramEnumerator.Current.GetEncodersEnumerator();
                    enumEncoder.Reset();
                    while (enumEncoder.MoveNext())
                    {
                        outputProgramEnumerator = enumEncoder.Current.GetOutputProgramsEnumerator();
                        outputProgramEnumerator.Reset();
                        while (outputProgramEnumerator.MoveNext())
                        {
                            if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && outputProgramEnumerator.Current.Index == index)
                            {
                                return outputProgramEnumerator.Current;
                            }
                        }
                    }
                    IEnumerator<Splicer> enumSplicer = inputProgramEnumerator.Current.GetSplicersEnumerator();
                    enumSplicer.Reset();
                    while (enumSplicer.MoveNext())
                    {
                        outputProgramEnumerator = enumSplicer.Current.GetOutputProgramsEnumerator();
                        outputProgramEnumerator.Reset();
                        while (outputProgramEnumerator.MoveNext())
                        {
                            if (string.Compare(outputProgramEnumerator.Current.OutputDevice.Id, deviceId, true) == 0 && outputProgramEnumerator.Current.Index == index)
                            {
                                return outputProgramEnumerator.Current;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first title engine with this id in any input program, or null; the matching
        /// rule belongs to InputProgram.GetTitleEngine.
        /// </summary>
        public TitleEngine GetTitleEngine(string id)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                IEnumerator<InputProgram> inputProgramEnumerator = inputDevice.GetProgramEnumerator();
                inputProgramEnumerator.Reset();
                while (inputProgramEnumerator.MoveNext())
                {
                    TitleEngine titleEngine = inputProgramEnumerator.Current.GetTitleEngine(id);
                    if (titleEngine != null)
                    {
                        return titleEngine;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks first among the input program's own encoders, then among the encoders under its
        /// title engines.
        /// </summary>
        public Encoder GetEncoder(string id)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                IEnumerator<InputProgram> inputProgramEnumerator = inputDevice.GetProgramEnumerator();
                inputProgramEnumerator.Reset();
                while (inputProgramEnumerator.MoveNext())
                {
                    Encoder encoder = inputProgramEnumerator.Current.GetEncoder(id);
                    if (encoder != null)
                    {
                        return encoder;
                    }

                    // input encoders may be in TitleEnginesPrograms
                    IEnumerator<TitleEngine> titleEngineEnumerator = inputProgramEnumerator.Current.GetTitleEnginesEnumerator();
                    titleEngineEnumerator.Reset();
                    while (titleEngineEnumerator.MoveNext())
                    {
                        encoder = titleEngineEnumerator.Current.GetEncoder(id);
                        if (encoder != null)
                        {
                            return encoder;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Splicers are looked up only directly under input programs, not under title engines.
        /// </summary>
        public Splicer GetSplicer(string id)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                IEnumerator<InputProgram> inputProgramEnumerator = inputDevice.GetProgramEnumerator();
                inputProgramEnumerator.Reset();
                while (inputProgramEnumerator.MoveNext())
                {
                    Splicer splicer = inputProgramEnumerator.Current.GetSplicer(id);
                    if (splicer != null)
                    {
                        return splicer;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Asks each input device in load order which program owns the given component; the first
        /// non-null answer wins. The other overloads below work the same way for encoders, splicers
        /// and output programs.
        /// </summary>
        public InputProgram GetInputProgram(TitleEngine titleEngine)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                InputProgram inputProgram = inputDevice.GetInputProgram(titleEngine);
                if (inputProgram != null)
                {
                    return inputProgram;
                }
            }

            return null;
        }

        public InputProgram GetInputProgram(Encoder encoder)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                InputProgram inputProgram = inputDevice.GetInputProgram(encoder);
                if (inputProgram != null)
                {
                    return inputProgram;
                }
            }

            return null;
        }

        public InputProgram GetInputProgram(Splicer splicer)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                InputProgram inputProgram = inputDevice.GetInputProgram(splicer);
                if (inputProgram != null)
                {
                    return inputProgram;
                }
            }

            return null;
        }

        public InputProgram GetInputProgram(OutputProgram outputProgram)
        {
            foreach (InputDevice inputDevice in _inputDevices)
            {
                InputProgram inputProgram = inputDevice.GetInputProgram(outputProgram);
                if (inputProgram != null)
                {
                    return inputProgram;
                }
            }

            return null;
        }

        /// <summary>
        /// Entry point for service requests. It finds the first "Request" element among the request
        /// document's top-level nodes, reads that element's "Request" attribute and runs the
        /// handler with that name, passing the Request node, the response document and the result
        /// node. It returns false when the element, the attribute or a matching handler is missing.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // The lock covers both the lookup and the handler, so concurrent callers see
            // transactions and device edits applied one whole request at a time.
            lock (_configurationLock)
            {
                XmlNode xmlNodeRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
                if (xmlNodeRequest == null)
                {
                    return false;
                }
                XmlAttribute attrRequest = XmlHelper.GetAttributeByName(xmlNodeRequest, "Request");
                if (attrRequest == null)
                {
                    return false;
                }

                foreach (RequestHandler requestHandler in _requestHandlers)
                {
                    if (requestHandler.Name == attrRequest.Value)
                    {
                        // The handler's return value becomes the request result; an exception a
                        // handler does not catch leaves this method, and the lock is released on
                        // the way out.
                        return requestHandler.Function(xmlNodeRequest, xmlDocRes, xmlResult);
                    }
                }

                return false;
            }
        }

        #endregion

        #region private functions

        /// <summary>
        /// Writes the current configuration, as the devices report it, under a new "Graph" element
        /// in xmlResult; running graphs are refused. BeginTransaction also calls it to take its
        /// snapshot.
        /// </summary>
        private bool GetConfiguration(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse == GraphCreationPurpose.Running)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                // The Graph element holds Name, then the CPU usage attributes, then the input
                // devices and then the output devices; CheckChanges builds the same shape for its
                // comparison.
                XmlNode xmlGraph = xmlResult.AppendChild(xmlDocRes.CreateElement("Graph"));
                XmlHelper.AppendAttribute(xmlGraph, "Name", GraphName);

                GetCPUUsage(xmlDocRes, xmlGraph, slGraph as ISLAffinityMaskEx);

                foreach (InputDevice inputDevice in _inputDevices)
                {
                    inputDevice.SaveConfiguration(slGraph, xmlDocRes, xmlGraph);
                }

                foreach (OutputDevice outputDevice in _outputDevices)
                {
                    outputDevice.SaveConfiguration(xmlDocRes, xmlGraph);
                }
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }

            return true;
        }

        /// <summary>
        /// Stops the running COM graph found by name; the graph stays registered with the manager
        /// and both device lists are kept.
        /// </summary>
        private bool Stop(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Running)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                slGraph.Stop();
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }

            return true;
        }

        /// <summary>
        /// Reports the COM graph state as a "State" attribute: "Stopped", "Running", or "None" for
        /// any other state value.
        /// </summary>
        private bool GetState(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Running)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                SLGraphState slGraphState = slGraph.GetState();
                switch (slGraphState)
                {
                    case SLGraphState.GS_STOPPED:
                        XmlHelper.AppendAttribute(xmlResult, "State", "Stopped");
                        break;
                    case SLGraphState.GS_RUNNING:
                        XmlHelper.AppendAttribute(xmlResult, "State", "Running");
                        break;
                    default:
                        XmlHelper.AppendAttribute(xmlResult, "State", "None");
                        break;
                }
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }

            return true;
        }

        /// <summary>
        /// Appends one "Program" element for each program the parser returns, with its streams.
        /// Where a stream exposes ISLDSDProgramInfo2, it also adds that stream's program info and
        /// substreams. Failures inside a single program or stream are swallowed, so one bad entry
        /// does not stop the listing; the method returns true unless the program enumerator itself
        /// throws.
        /// </summary>
        private bool ListPrograms(ISLParser slGraph, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            SLEnumProgram enumProgram = null;
            try
            {
                enumProgram = slGraph.GetEnumProgram();
                enumProgram.Reset();
                while (true)
                {
                    uint nRet;
                    SLProgram slProgram;
                    // Programs are fetched one at a time, and a null program marks the end of the
                    // list.
                    enumProgram.Next(1, out slProgram, out nRet);
                    if (slProgram == null)
                    {
                        break;
                    }


                    ISLPersist iPersistInput = null;
                    try
                    {

                        XmlNode xmlProgram = xmlResult.AppendChild(xmlDocRes.CreateElement("Program"));
                        // Numbers use the invariant culture, so the XML does not depend on the
                        // server's regional settings.
                        XmlHelper.AppendAttribute(xmlProgram, "Number", slProgram.GetInputNumber().ToString(CultureInfo.InvariantCulture));
                        iPersistInput = slProgram.GetInputDevice() as ISLPersist;
                        // The owning input device is found by the COM class id of the program's
                        // input device, and its configured Id is written.
                        InputDevice inputDevice = GetInputDeviceByComponentId(iPersistInput.GetClassID());
                        XmlHelper.AppendAttribute(xmlProgram, "InputDevice", inputDevice.Id);

                        uint nStreams = slProgram.GetCountStream();
                        for (uint nStream = 0; nStream < nStreams; nStream++)
                        {
                            SLStream slStream = slProgram.GetStreamByIndex(nStream);
                            // The same stream object is viewed both as ISLStream and as
                            // ISLDSDProgramInfo2; the second is null for streams without program
                            // info.
                            ISLStream islStream = slStream as ISLStream;
                            ISLDSDProgramInfo2 iDSDProgramInfo2 = slStream as ISLDSDProgramInfo2;
                            AMMediaType mediaType = null;
                            string lang = null;
                            try
                            {
                                // Not every stream supports this call; the failure is ignored and
                                // the stream gets no Language attribute.
                                lang = slStream.GetLang();
                            }
                            catch
                            {
                                // may be invalid interface error
                            }

                            try
                            {
                                XmlNode xmlStream = xmlProgram.AppendChild(xmlDocRes.CreateElement("Stream"));

                                ISLPersist persist = islStream as ISLPersist;
                                // The stream Id is the stream's COM class id written as a GUID
                                // string.
                                XmlHelper.AppendAttribute(xmlStream, "Id", persist.GetClassID().ToString());
                                XmlHelper.AppendAttribute(xmlStream, "PID", islStream.GetStreamPID().ToString(CultureInfo.InvariantCulture));
                                // The media type is kept in a variable so the finally block can
                                // free it even when a later attribute fails.
                                mediaType = islStream.GetMediaType();
                                // Type is a name looked up from the major type and subtype GUIDs;
                                // the two helpers then add video or audio details from the same
                                // media type.
                                XmlHelper.AppendAttribute(xmlStream, "Type", MediaType.GetNameByGuid(mediaType.majorType, mediaType.subType));
                                StreamInfoHelper.GetVideoStreamInfo(xmlStream, mediaType);
                                StreamInfoHelper.GetAudioStreamInfo(xmlStream, mediaType);
                                if (lang != null)
                                {
                                    XmlHelper.AppendAttribute(xmlStream, "Language", lang);
                                }

                                if (iDSDProgramInfo2 != null)
                                {
                                    int streamCount;
                                    try
                                    {
                                        string progTitle = string.Empty;
                                        int isScrambled = 0;
                                        byte serviceType = 0;
                                        byte isRunning = 1;
                                        int defanultStream;
                                        ushort pmtPid;
                                        ushort pcrPid;
                                        // The program title, scrambling flag, service type and
                                        // running flag become attributes of the Stream element. A
                                        // failure here is written to debug output, and the
                                        // substream listing still runs.
                                        iDSDProgramInfo2.GetProgramInfoEx(out defanultStream, out pmtPid, out pcrPid, out progTitle, out isScrambled, out serviceType, out isRunning);
                                        XmlHelper.AppendAttribute(xmlStream, "Name", progTitle);
                                        XmlHelper.AppendAttribute(xmlStream, "IsScrambled", isScrambled.ToString(CultureInfo.InvariantCulture));
                                        XmlHelper.AppendAttribute(xmlStream, "ServiceType", serviceType.ToString(CultureInfo.InvariantCulture));
                                        XmlHelper.AppendAttribute(xmlStream, "IsRunning", isRunning.ToString(CultureInfo.InvariantCulture));
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.WriteLine(ex.Message);
                                    }

                                    // One "Substream" element per index. Each element is appended
                                    // before its fields are read, so an error leaves a partial
                                    // Substream element and the loop moves on to the next index.
                                    streamCount = iDSDProgramInfo2.GetCountStream();
                                    for (int i = 0; i < streamCount; i++)
                                    {
                                        try
                                        {
                                            XmlNode xmlSubstream = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Substream"));
                                            ushort pid;
                                            int streamInfo;
                                            string language;
                                            int avrBitRate;

                                            iDSDProgramInfo2.GetStreamInfoByIndexEx(i, out pid, out streamInfo, out language, out avrBitRate);
                                            XmlHelper.AppendAttribute(xmlSubstream, "PID", pid.ToString(CultureInfo.InvariantCulture));
                                            XmlHelper.AppendAttribute(xmlSubstream, "StreamInfo", streamInfo.ToString(CultureInfo.InvariantCulture));
                                            XmlHelper.AppendAttribute(xmlSubstream, "Language", language);
                                            XmlHelper.AppendAttribute(xmlSubstream, "AvrBitRate", avrBitRate.ToString(CultureInfo.InvariantCulture));

                                            ISLDSDProgramInfo3 iDSDProgramInfo3 = iDSDProgramInfo2 as ISLDSDProgramInfo3;
                                            if (iDSDProgramInfo3 != null)
                                            {
                                                string encoderConfig = string.Empty;

                                                iDSDProgramInfo3.GetEncoderConfigByPid(pid, out encoderConfig);
                                                // The encoder configuration is wrapped in a Settings
                                                // root so it parses as one element, even when it
                                                // holds several top-level elements or plain text. A
                                                // parse failure is written to debug output, and the
                                                // substream keeps its other attributes.
                                                encoderConfig = $"<Settings>{encoderConfig}</Settings>";
                                                XmlDocument xmlConfig = new XmlDocument();
                                                xmlConfig.LoadXml(encoderConfig);
                                                // import a copy of the element into the current document
                                                xmlSubstream.AppendChild(xmlSubstream.OwnerDocument.ImportNode(xmlConfig.DocumentElement, true));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Debug.WriteLine(ex.Message);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                // The media type is freed once per stream, including after an
                                // error.
                                if (mediaType != null)
                                {
                                    Utils.FreeAMMediaType(mediaType);
                                }
                                if (Marshal.IsComObject(islStream)) Marshal.ReleaseComObject(islStream);
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The program and the input device's ISLPersist reference are released for
                        // each program before the next one is fetched.
                        if (Marshal.IsComObject(slProgram)) Marshal.ReleaseComObject(slProgram);
                        if (iPersistInput != null)
                        {
                            if (Marshal.IsComObject(iPersistInput)) Marshal.ReleaseComObject(iPersistInput);
                        }
                    }
                }
            }
            finally
            {
                if (enumProgram != null)
                {
                    if (Marshal.IsComObject(enumProgram)) Marshal.ReleaseComObject(enumProgram);
                }
            }

            return true;
        }

        /// <summary>
        /// Lists the programs of a Check graph without parsing first; a failure outside the
        /// per-program handling is reported with error code 19.
        /// </summary>
        private bool ListProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }
                return ListPrograms(slGraph as ISLParser, xmlDocRes, xmlResult);
            }
            catch (Exception e)
            {
                XmlHelper.AddErrorDescription(xmlResult, 19, e.Message);
                return false;
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }
        }

        /// <summary>
        /// Runs the parser, then lists the programs found. Neither the readiness result nor the
        /// stream check result is reported; only the listing is, and a failure is reported with
        /// error code 11.
        /// </summary>
        private bool ParseProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                bool isCheckRes;
                ParseProgram(slGraph, out isCheckRes);

                return ListPrograms(slGraph as ISLParser, xmlDocRes, xmlResult);
            }
            catch (Exception e)
            {
                XmlHelper.AddErrorDescription(xmlResult, 11, e.Message);
                return false;
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }
        }

        /// <summary>
        /// Runs one parse pass: InitParser, Begin, then poll IsReady every 100 ms up to
        /// _parsingLoopCount times, then End. Each input device then checks its programs' streams.
        /// Returns whether the parser became ready; bCheckStreamsRes is false if any device check
        /// failed.
        /// </summary>
        private bool ParseProgram(ISLGraph slGraph, out bool bCheckStreamsRes)
        {
            // Set before the try so the out value is defined even when an exception ends the
            // method.
            bCheckStreamsRes = true;
            try
            {
                ISLParser slParser = slGraph as ISLParser;
                slParser.InitParser();
                slParser.Begin();
                bool ret;
                // With the default of 100 polls, the wait is at most about 10 seconds; it ends
                // early as soon as IsReady returns nonzero.
                for (int i = 0; i < _parsingLoopCount && slParser.IsReady() == 0; i++)
                {
                    Thread.Sleep(100);
                }
                // Readiness is read once more after the loop, so a parser that becomes ready
                // during the last sleep still counts as ready.
                ret = slParser.IsReady() != 0 ? true : false;
                slParser.End();

                // Every device is checked even after one fails, so each device runs its stream
                // check on every pass.
                foreach (InputDevice inputDevice in _inputDevices)
                {
                    if (inputDevice.CheckProgramsStreams() == false)
                    {
                        bCheckStreamsRes = false;
                    }
                }

                return ret;
            }
            catch
            {
            }

            // An exception returns false; bCheckStreamsRes keeps the value it had reached, which
            // is true unless a device check had already failed.
            return false;
        }

        /// <summary>
        /// Request wrapper for Check graphs: fetches the graph as ISLAffinityMaskEx and reports its
        /// priority and affinity masks in xmlResult.
        /// </summary>
        private bool GetCPUUsage(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLAffinityMaskEx slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLAffinityMaskEx;
                if (slGraph == null)
                {
                    return false;
                }

                return GetCPUUsage(xmlDocRes, xmlResult, slGraph);
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }
        }

        /// <summary>
        /// Request wrapper for Check graphs: applies ProcessPriority and ProcessAffinityMask from
        /// the Request element to the graph.
        /// </summary>
        private bool SetCPUUsage(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLAffinityMaskEx slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLAffinityMaskEx;
                if (slGraph == null)
                {
                    return false;
                }

                return SetCPUUsage(xmlRequest, slGraph);
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }
        }


        /// <summary>
        /// Writes ProcessPriority, ProcessAffinityMask and SystemAffinityMask as decimal
        /// invariant-culture numbers; a mask of 15, for example, covers the lowest four processors.
        /// </summary>
        private bool GetCPUUsage(XmlDocument xmlDocRes, XmlNode xmlResult, ISLAffinityMaskEx slGraph)
        {
            uint processPriority = 0;
            ulong processAffinityMask = 0;
            ulong systemAffinityMask = 0;

            slGraph.GetPriorityClass(out processPriority);
            slGraph.GetProcessAffinityMask64(out processAffinityMask, out systemAffinityMask);

            XmlHelper.AppendAttribute(xmlResult, "ProcessPriority", processPriority.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AppendAttribute(xmlResult, "ProcessAffinityMask", processAffinityMask.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AppendAttribute(xmlResult, "SystemAffinityMask", systemAffinityMask.ToString(CultureInfo.InvariantCulture));

            return true;
        }

        /// <summary>
        /// Each attribute is optional and is applied only when present and parsed; a missing one
        /// leaves the current setting in place. Always returns true.
        /// </summary>
        private bool SetCPUUsage(XmlNode xmlRequest, ISLAffinityMaskEx slGraph)
        {
            uint processPriority = 0;
            ulong processAffinityMask = 0;
            ulong systemAffinityMask = 0;

            if (XmlHelper.GetUintAttribute(xmlRequest, "ProcessPriority", out processPriority))
            {
                slGraph.SetPriorityClass(processPriority);
            }
            if (XmlHelper.GetUlongAttribute(xmlRequest, "ProcessAffinityMask", out processAffinityMask))
            {
                // align process affinity mask to system
                ulong newProcessAffinityMask;
                slGraph.GetProcessAffinityMask64(out newProcessAffinityMask, out systemAffinityMask);
                // The requested mask is limited to processors the system has: a request of 255 on
                // a system mask of 15 sets 255 & 15 = 15. A request with no bit in common with the
                // system mask gives 0, which is passed on as it is.
                slGraph.SetProcessAffinityMask64(processAffinityMask & systemAffinityMask);
            }

            return true;
        }

        /// <summary>
        /// Starts an edit on a graph that is not running: sets the flag and records the current
        /// configuration in _xmlTransactionDoc for CancelTransaction. Refused while a transaction
        /// is already open.
        /// </summary>
        private bool BeginTransaction(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse == GraphCreationPurpose.Running || _bTransaction)
            {
                return false;
            }

            // The flag is set before the snapshot is taken.
            _bTransaction = true;
            _xmlTransactionDoc = new XmlDocument();
            XmlNode xmlTransactionNode = _xmlTransactionDoc.AppendChild(_xmlTransactionDoc.CreateElement("Request"));
            // The snapshot is written under a "Request" root, the shape CancelTransaction looks
            // for when it reloads.
            return GetConfiguration(null, _xmlTransactionDoc, xmlTransactionNode);
        }

        /// <summary>
        /// Commits by dropping the snapshot; changes already made to the graph and the device lists
        /// are kept.
        /// </summary>
        private bool EndTransaction(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse == GraphCreationPurpose.Running || _bTransaction == false)
            {
                return false;
            }

            _bTransaction = false;
            _xmlTransactionDoc = null;

            return true;
        }

        /// <summary>
        /// Rolls back an open transaction: deletes the COM graph, clears both device lists and
        /// reloads the graph from the snapshot through LoadConfiguration. The result of that reload
        /// becomes the return value.
        /// </summary>
        private bool CancelTransaction(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse == GraphCreationPurpose.Running || _bTransaction == false)
            {
                return false;
            }

            // The transaction is closed first, so no transaction stays open even if the rollback
            // fails.
            _bTransaction = false;

            // Remove modified configuration

            // 1. Remove output devices
            SLGraphMgr slGraphMgr = null;
            try
            {
                slGraphMgr = new SLGraphMgr();
                // The COM graph is deleted by name, so LoadConfiguration can create a new graph
                // under the same name.
                slGraphMgr.DeleteGraphByName(GraphName);
            }
            catch
            {
                // error may be due to invalid interface crash of not created object so call DeleteGraph always
            }
            if (slGraphMgr != null)
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
            }

            // 2. Remove input devices
            _inputDevices.Clear();
            // The local lists are cleared because LoadConfiguration only adds to them.
            _outputDevices.Clear();

            // 3. Load initial configuration
            if (_xmlTransactionDoc == null)
            {
                // Without a snapshot there is nothing to reload, and the COM graph has already
                // been deleted at this point.
                return false;
            }


            XmlNode xmlRequestNode = XmlHelper.GetFirtsElementByName("Request", _xmlTransactionDoc.ChildNodes);
            if (xmlRequestNode == null)
            {
                return false;
            }

            // This Graph element was written by GetConfiguration when BeginTransaction took the
            // snapshot.
            XmlNode xmlGraphNode = XmlHelper.GetFirtsElementByName("Graph", xmlRequestNode.ChildNodes);

            bool ret = LoadConfiguration(xmlGraphNode, xmlResult);
            // The snapshot is dropped whatever the reload returns.
            _xmlTransactionDoc = null;

            return ret;
        }

        /// <summary>
        /// Builds an output device from the request's first "OutputDevice" element without touching
        /// the COM graph, writes it to the result, then keeps it in the list.
        /// </summary>
        private bool AddOutputDevice(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            XmlNode xmlNodeOutputDevice = XmlHelper.GetFirtsElementByName("OutputDevice", xmlRequest.ChildNodes);
            if (xmlNodeOutputDevice == null)
            {
                return false;
            }

            // This constructor takes no COM graph, the same form LoadConfiguration uses for graphs
            // that are not running.
            OutputDevice outputDevice = new OutputDevice(this, xmlNodeOutputDevice);
            // Save runs before the device joins the list, so an exception while saving leaves the
            // list unchanged.
            outputDevice.Save(xmlDocRes, xmlResult);
            _outputDevices.Add(outputDevice);

            return true;
        }

        /// <summary>
        /// Removes the output device whose Id matches the request, compared case-insensitively.
        /// </summary>
        private bool RemoveOutputDevice(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            XmlNode xmlNodeOutputDevice = XmlHelper.GetFirtsElementByName("OutputDevice", xmlRequest.ChildNodes);
            if (xmlNodeOutputDevice == null)
            {
                return false;
            }

            XmlAttribute attrId = XmlHelper.GetAttributeByName(xmlNodeOutputDevice, "Id");
            if (attrId == null)
            {
                return false;
            }

            OutputDevice outputDevice = GetOutputDevice(attrId.Value);
            if (outputDevice == null)
            {
                return false;
            }

            // remove outputprograms bound to input program and output device
            foreach (InputDevice inputDevice in _inputDevices)
            {
                // Output programs bound to this device are removed from every input device first,
                // so none stays linked to a device that is no longer in the list.
                inputDevice.RemoveOutputProgramsLocal(outputDevice);
            }

            _outputDevices.Remove(outputDevice);

            return true;
        }

        /// <summary>
        /// Writes every configured output device to the result, in load order.
        /// </summary>
        private bool ListOutputDevices(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            foreach (OutputDevice outputDevice in _outputDevices)
            {
                outputDevice.Save(xmlDocRes, xmlResult);
            }

            return true;
        }

        /// <summary>
        /// Builds the input device from the request's first "InputDevice" element, writes it to the
        /// result and then adds it to the list.
        /// </summary>
        private bool AddInputDevice(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                XmlNode xmlNodeInputDevice = XmlHelper.GetFirtsElementByName("InputDevice", xmlRequest.ChildNodes);
                if (xmlNodeInputDevice == null)
                {
                    return false;
                }

                // Unlike output devices, input devices are constructed against the live COM graph.
                InputDevice inputDevice = new InputDevice(this, slGraph, xmlNodeInputDevice);
                inputDevice.Save(slGraph, xmlDocRes, xmlResult);
                _inputDevices.Add(inputDevice);
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }

            return true;
        }

        /// <summary>
        /// Removes in this order: the device's local output programs, then the device from the
        /// list, then the matching COM input device, found by ComponentId, from the graph.
        /// </summary>
        private bool RemoveInputDevice(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            ISLInputDevice slInputDevice = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                XmlNode xmlNodeInputDevice = XmlHelper.GetFirtsElementByName("InputDevice", xmlRequest.ChildNodes);
                if (xmlNodeInputDevice == null)
                {
                    return false;
                }

                XmlAttribute attrId = XmlHelper.GetAttributeByName(xmlNodeInputDevice, "Id");
                if (attrId == null)
                {
                    return false;
                }

                InputDevice inputDevice = GetInputDevice(attrId.Value);
                if (inputDevice == null)
                {
                    return false;
                }

                inputDevice.RemoveOutputProgramsLocal();

                _inputDevices.Remove(inputDevice);

                // If no COM input device has this ComponentId, only the local state changes and
                // the call still returns true.
                slInputDevice = InputDevice.GetInputDevice(slGraph, inputDevice.ComponentId);
                if (slInputDevice != null)
                {
                    slGraph.RemoveInputDevice(slInputDevice);
                }
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
                if (slInputDevice != null)
                {
                    if (Marshal.IsComObject(slInputDevice)) Marshal.ReleaseComObject(slInputDevice);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes each input device to the result, using the COM graph for its details.
        /// </summary>
        private bool ListInputDevices(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            if (CreationPurporse != GraphCreationPurpose.Check)
            {
                return false;
            }

            // Get existing graph
            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                foreach (InputDevice inputDevice in _inputDevices)
                {
                    inputDevice.Save(slGraph, xmlDocRes, xmlResult);
                }
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }

            return true;
        }

        /// <summary>
        /// Reports Changed="False" or Changed="True" by comparing the configuration the devices
        /// report now with the copy saved at load time; allowed for any creation purpose.
        /// </summary>
        private bool CheckChanges(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // Get existing graph
            SLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(GraphName) as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }

                // get current configuration

                XmlDocument tmpXmlDoc = new XmlDocument();
                // Builds the same Graph shape as GetConfiguration, but in a separate document so
                // the response is not touched.
                XmlNode xmlNodeGraph = tmpXmlDoc.AppendChild(tmpXmlDoc.CreateElement("Graph"));
                XmlHelper.AppendAttribute(xmlNodeGraph, "Name", GraphName);

                GetCPUUsage(tmpXmlDoc, xmlNodeGraph, slGraph as ISLAffinityMaskEx);

                foreach (InputDevice inputDevice in _inputDevices)
                {
                    inputDevice.SaveConfiguration(slGraph, tmpXmlDoc, xmlNodeGraph);
                }

                foreach (OutputDevice outputDevice in _outputDevices)
                {
                    outputDevice.SaveConfiguration(tmpXmlDoc, xmlNodeGraph);
                }

                // compare

                XmlDocument savedXmlDoc = new XmlDocument();
                // The copy saved by LoadConfiguration is parsed again on every check.
                savedXmlDoc.LoadXml(_initialConfiguration);

                // Element and attribute name pairs passed to CompareXml as its ignore list: the
                // Name attribute on Settings, Param and Enum elements.
                string[][] ignoreAttrs = { new string[] { "Settings", "Name" }, new string[] { "Param", "Name" }, new string[] { "Enum", "Name" } };
                if (XmlHelper.CompareXml(tmpXmlDoc.ChildNodes, savedXmlDoc.ChildNodes, ignoreAttrs))
                {
                    XmlHelper.AppendAttribute(xmlResult, "Changed", "False");
                }
                else
                {
                    XmlHelper.AppendAttribute(xmlResult, "Changed", "True");
                }
            }
            finally
            {
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
            }

            return true;
        }

        #endregion
    }
}
