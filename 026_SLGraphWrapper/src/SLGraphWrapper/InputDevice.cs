/*
 * Binds one input entry of a graph description to a device from the SL device manager, and answers
 * XML requests about that device. The constructor reads the identity and settings from the XML
 * node. It then takes the first manager device whose filter name, type and optional subtype match,
 * applies the settings, adds the device to the graph and builds an InputProgram for each Program
 * child. Later calls find the device in a graph only by _componentId, the class ID captured when
 * it matched, so SetConfiguration removes and re-creates the device through CreateDevice when its
 * identity changes. ProcessRequest, Save and SaveConfiguration all hold _configurationLock, so
 * requests and saves on one device do not interleave.
 */
using System;
using SLGraphServiceLib;
using SLGraphInstanceLib;
using SLGraphWrapper;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Globalization;

namespace SLGraphWrapper
{
    class InputDevice
    {
        private Graph           _graph;
        private string          _id;
        /// <summary>
        /// Stays Guid.Empty until a manager device matches; every later lookup in a graph goes
        /// through GetInputDevice with this value, so until a match succeeds those lookups find
        /// nothing unless some device's class ID is itself empty.
        /// </summary>
        private Guid            _componentId = Guid.Empty;
        private string          _displayName;
        private string          _filterName;
        private string          _type;
        private string          _subtype;
        /// <summary>
        /// Settings XML as a string; it is pushed into the device through ISLConfig.Set when the
        /// device is created, and SaveConfiguration falls back to it when the device cannot be
        /// found in the graph.
        /// </summary>
        private string          _configuration;
        /// <summary>
        /// Taken by ProcessRequest, Save and SaveConfiguration; LoadComponents, the
        /// RemoveOutputProgramsLocal overloads and the GetInputProgram searches read _programs
        /// without it.
        /// </summary>
        private object          _configurationLock = new object();
        /// <summary>
        /// List order matters: GetProgramById and the GetInputProgram overloads return the first
        /// program that matches, and ListPrograms and SaveConfiguration write the programs in this
        /// order.
        /// </summary>
        private List<InputProgram> _programs = new List<InputProgram>();

        public InputDevice(Graph graph, ISLGraph slGraph, XmlNode xmlInputDevice)
        {
            _graph = graph;

            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlInputDevice, "Id");
            // With no Id attribute each load gets a fresh GUID string, so the device's id differs
            // from one load to the next until Save writes it back.
            if (attr == null)
                _id = System.Guid.NewGuid().ToString();
            else
                _id = attr.Value;

            XmlAttribute attrFilterName = XmlHelper.GetAttributeByName(xmlInputDevice, "FilterName");
            XmlAttribute attrType = XmlHelper.GetAttributeByName(xmlInputDevice, "TypeDevice");
            XmlAttribute attrSubtype = XmlHelper.GetAttributeByName(xmlInputDevice, "SubtypeDevice");
            // FilterName and TypeDevice are taken only as a pair; if either is missing both fields
            // stay null, no device is created below, and the Program children are still loaded.
            if ((attrFilterName != null) && (attrType != null))
            {
                _filterName = attrFilterName.Value;
                _type = attrType.Value;
            }
            if (attrSubtype != null)
            {
                _subtype = attrSubtype.Value;
            }

            attr = XmlHelper.GetAttributeByName(xmlInputDevice, "DisplayName");
            if (attr != null)
            {
                _displayName = attr.Value;
            }

            // Whatever XmlHelper.GetChildsXml returns for the Settings children is kept as a
            // string and later given to ISLConfig.Set unchanged.
            _configuration = XmlHelper.GetChildsXml(xmlInputDevice, "Settings");

            // Cria o input device 
            if ((_filterName != null) && (_type != null))
            {

                // A new manager is created for this scan only and is released in the outer finally
                // whether a device matched or not.
                ISLDeviceMgr pDeviceMgr = new SLDeviceMgr();
                try
                {
                    int countInputDevice = pDeviceMgr.GetCountInputDevice();
                    for (int j = 0; j < countInputDevice; ++j)
                    {
                        ISLInputDeviceEx pInputEx = null;
                        SLInputDevice pInput = null;
                        try
                        {
                            // Each candidate is probed inside its own try, so any exception (for
                            // example from a missing interface cast below) skips to the next index
                            // instead of ending the scan.
                            pInput = pDeviceMgr.GetInputDeviceByIndex(j);
                            pInputEx = pInput as ISLInputDeviceEx;

                            string filterName;
                            string displayName;
                            SLTypeDevice type;
                            pInput.GetDeviceInfo(out filterName, out displayName, out type);
                            if (pInputEx == null)
                            {
                                // The type is compared as the enum's integer value in invariant
                                // text with ordinal equality: a device of type 2 yields "2", which
                                // matches a TypeDevice of "2" but not "02".
                                if ((filterName != _filterName) || (_type != ((int)type).ToString(CultureInfo.InvariantCulture)))
                                    continue;
                            }
                            else
                            {
                                SLSubtypeDevice subtype;
                                pInputEx.GetSubtypeDevice(out subtype);

                                // With the extended interface the subtype is checked only when one
                                // is configured; an empty or missing _subtype accepts any subtype.
                                if ((filterName != _filterName) || (_type != ((int)type).ToString(CultureInfo.InvariantCulture)) ||
                                    (string.IsNullOrEmpty(_subtype) == false) && (_subtype != ((int)subtype).ToString(CultureInfo.InvariantCulture)))
                                    continue;
                            }

                            // Obtem a ClassId do component
                            ISLPersist pPersist = pInput as ISLPersist;
                            // If the matched device does not implement ISLPersist, this throws,
                            // the catch below continues, and the next device is tried, so a device
                            // is only accepted once its class ID is known.
                            _componentId = pPersist.GetClassID();

                            ISLConfig pIConfig = pInput as ISLConfig;

                            // A failure to apply the settings is swallowed, so the device is still
                            // added to the graph with whatever configuration it already has.
                            try
                            {
                                if (_configuration != null)
                                    pIConfig.Set(_configuration);
                            }
                            catch
                            {
                            }
                            slGraph.AddInputDevice(pInput);

                            XmlAttribute attrClocks = XmlHelper.GetAttributeByName(xmlInputDevice, "HasClocks");
                            // Only the exact text "True" counts, which is what Save writes; "true"
                            // or "1" leaves the graph's clock owner unchanged.
                            if ((attrClocks != null) && (attrClocks.Value == "True"))
                            {
                                ISLClockOwner pOwner = slGraph as ISLClockOwner;
                                pOwner.SetOwner(pInput);
                            }
                            // Only the first matching device is taken; the finally below still
                            // runs on this break and releases the wrapper's reference to pInput.
                            break;
                        }
                        catch
                        {
                            continue;
                        }
                        finally
                        {
                            if (pInput != null)
                                if (Marshal.IsComObject(pInput)) Marshal.ReleaseComObject(pInput);
                        }
                    }
                }
                finally
                {
                    if (Marshal.IsComObject(pDeviceMgr)) Marshal.ReleaseComObject(pDeviceMgr);
                }
            }
            // Cria os programas a decodificar 
            foreach (XmlNode xmlNode in xmlInputDevice.ChildNodes)
            {
                // Only element children named exactly "Program" become programs; each one links
                // itself through LoadLinks before it joins the list.
                if ((xmlNode.NodeType != XmlNodeType.Element) || (xmlNode.Name != "Program"))
                    continue;

                InputProgram program = new InputProgram(graph, this, xmlNode);
                program.LoadLinks(xmlNode);
                _programs.Add(program);
            }
        }
        /// <summary>
        /// Walks the graph's input devices one at a time and returns the first whose class ID
        /// equals componentId, or null when none does. The returned object is not released here, so
        /// the caller owns it and must release it, as every caller in this class does in a finally.
        /// </summary>
        static public ISLInputDevice GetInputDevice(ISLGraph slGraph, Guid componentId)
        {
            SLEnumInputDevice pEnumInput = slGraph.GetEnumInputDevice();
            try
            {
                pEnumInput.Reset();
                while (true)
                {
                    // Percorre os diferentes device para ver qual é o indicado 
                    uint fetched;
                    object inputDevice;
                    // Next is asked for one item; a null result marks the end of the enumeration.
                    pEnumInput.Next(1, out inputDevice, out fetched);
                    if (inputDevice == null)
                        break;
                    ISLPersist pPersist = inputDevice as ISLPersist;
                    try
                    {
                        // A device without ISLPersist, or one whose GetClassID throws, is treated
                        // as a non-match and released.
                        if ((pPersist != null) && (pPersist.GetClassID() == componentId))
                            return inputDevice as ISLInputDevice;
                    }
                    catch
                    {
                    }
                    // Only non-matching devices are released here; the matching one leaves through
                    // the return above.
                    if (Marshal.IsComObject(inputDevice)) Marshal.ReleaseComObject(inputDevice);
                }
                return null;
            }
            finally
            {
                if (Marshal.IsComObject(pEnumInput)) Marshal.ReleaseComObject(pEnumInput);
            }
        }
        public string Id
        {
            get
            {
                return _id;
            }
        }
        public Guid ComponentId
        {
            get
            {
                return _componentId;
            }
        }


        public SLProgram GetProgramByIndex(ISLGraph slGraph, uint progIndex)
        {
            // Finds this device in the given graph by its class ID; the same ID is then read back
            // from the device and used to pick its programs out of the graph's program
            // enumeration.
            ISLPersist pPersist = GetInputDevice(slGraph, _componentId) as ISLPersist;
            try
            {
                if (pPersist == null)
                    return null;
                Guid componentId = pPersist.GetClassID();
                // The graph must implement ISLParser; the programs come from the graph as a whole,
                // so each one's owning device is checked below.
                SLEnumProgram pEnumProgram = (slGraph as ISLParser).GetEnumProgram();
                pEnumProgram.Reset();
                while (true)
                {
                    // Percorre os diferentes device para ver qual é o indicado 
                    uint fetched;
                    SLProgram slProgram = null;
                    pEnumProgram.Next(1, out slProgram, out fetched);
                    if (slProgram == null)
                        break;
                    ISLPersist pPersist2 = null;
                    try
                    {
                        pPersist2 = slProgram.GetInputDevice() as ISLPersist;
                        if ((pPersist2 != null) && (pPersist2.GetClassID() == componentId))
                        {
                            // A program matches when its device has the same class ID and its
                            // input number equals progIndex; the matched SLProgram is returned
                            // unreleased for the caller to own.
                            if (slProgram.GetInputNumber() == progIndex)
                                return slProgram;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // This finally also runs when the program is returned, so the reference to
                        // the program's device is released on every path.
                        if (pPersist2 != null)
                            if (Marshal.IsComObject(pPersist2)) Marshal.ReleaseComObject(pPersist2);
                    }
                    if (slProgram != null)
                        if (Marshal.IsComObject(slProgram)) Marshal.ReleaseComObject(slProgram);
                }
                return null;
            }
            finally
            {
                if (pPersist != null)
                    if (Marshal.IsComObject(pPersist)) Marshal.ReleaseComObject(pPersist);
            }
        }
        /// <summary>
        /// Same search as the instance overload, but the device is supplied by the caller and is
        /// not released here.
        /// </summary>
        static public SLProgram GetProgramByIndex(ISLGraph slGraph, ISLInputDevice slDevice, uint progIndex)
        {
            ISLPersist pPersist = slDevice as ISLPersist;
            if (pPersist == null)
                return null;
            Guid componentId = pPersist.GetClassID();
            SLEnumProgram pEnumProgram = (slGraph as ISLParser).GetEnumProgram();
            pEnumProgram.Reset();
            while (true)
            {
                // Percorre os diferentes device para ver qual é o indicado 
                uint fetched;
                SLProgram slProgram = null;
                pEnumProgram.Next(1, out slProgram, out fetched);
                if (slProgram == null)
                    break;
                ISLPersist pPersist2 = null;
                try
                {
                    pPersist2 = slProgram.GetInputDevice() as ISLPersist;
                    if ((pPersist2 != null) && (pPersist2.GetClassID() == componentId))
                    {
                        if (slProgram.GetInputNumber() == progIndex)
                            return slProgram;
                    }
                }
                catch
                {
                }
                finally
                {
                    if (pPersist2 != null)
                        if (Marshal.IsComObject(pPersist2)) Marshal.ReleaseComObject(pPersist2);
                }
                if (slProgram != null)
                    if (Marshal.IsComObject(slProgram)) Marshal.ReleaseComObject(slProgram);
            }
            return null;
        }

        public InputProgram GetProgramById(string progrId)
        {
            foreach (InputProgram program in _programs)
            {
                // Ids are compared ignoring case, so "Prog1" and "PROG1" find the same program.
                if (string.Compare(program.Id, progrId, true) == 0)
                    return program;
            }
            return null;
        }
        public IEnumerator<InputProgram> GetProgramEnumerator()
        {
            return _programs.GetEnumerator();
        }
        /// <summary>
        /// Repeats the constructor's matching scan using the current _filterName, _type and
        /// _subtype, and is used by SetConfiguration after those fields change. The clock owner is
        /// set from _graph.DeviceWithClocks rather than from an XML attribute.
        /// </summary>
        SLInputDevice CreateDevice(ISLGraph slGraph)
        {
            ISLDeviceMgr pDeviceMgr = new SLDeviceMgr();
            try
            {
                int countInputDevice = pDeviceMgr.GetCountInputDevice();
                for (int j = 0; j < countInputDevice; ++j)
                {
                    ISLInputDeviceEx pInputEx = null;
                    SLSubtypeDevice subtype = SLSubtypeDevice.STD_CAPTURE_ASI;
                    SLInputDevice pInput = null;
                    try
                    {
                        pInput = pDeviceMgr.GetInputDeviceByIndex(j);
                        string filterName;
                        string displayName;
                        SLTypeDevice type;

                        pInput.GetDeviceInfo(out filterName, out displayName, out type);
                        pInputEx = pInput as ISLInputDeviceEx;
                        if (pInputEx != null)
                            pInputEx.GetSubtypeDevice(out subtype);
                        if (filterName == _filterName)
                        {
                            if (_type == ((int)type).ToString(CultureInfo.InvariantCulture))
                            {
                                // As in the constructor: with the extended interface the subtype
                                // must be equal when one is configured, and an empty _subtype
                                // accepts any subtype. The default STD_CAPTURE_ASI only stands in
                                // when the device has no extended interface, and then it is not
                                // compared.
                                if ((pInputEx == null) || (string.IsNullOrEmpty(_subtype) == true) || (_subtype == ((int)subtype).ToString(CultureInfo.InvariantCulture)))
                                {
                                    try
                                    {
                                        // Obtem a ClassId do component
                                        ISLPersist pPersist = pInput as ISLPersist;
                                        // Unlike the constructor, a failure to read the class ID
                                        // or to apply the settings is swallowed here and the
                                        // device is still added; _componentId then keeps its
                                        // previous value.
                                        _componentId = pPersist.GetClassID();
                                        ISLConfig pIConfig = pInput as ISLConfig;
                                        if (_configuration != null)
                                            pIConfig.Set(_configuration);
                                    }
                                    catch
                                    {
                                    }
                                    slGraph.AddInputDevice(pInput);
                                    if (_graph.DeviceWithClocks == this)
                                    {
                                        ISLClockOwner pOwner = slGraph as ISLClockOwner;
                                        pOwner.SetOwner(pInput);
                                    }
                                    return pInput;
                                }
                            }
                        }
                        // A device that fails any identity check falls through to the next index.
                        continue;
                    }
                    catch
                    {
                        continue;
                    }
                    finally
                    {
                        if (pInput != null)
                            if (Marshal.IsComObject(pInput)) Marshal.ReleaseComObject(pInput);
                    }
                }
                // When no device matches, nothing is added and _componentId keeps its previous
                // value.
                return null;
            }
            finally
            {
                if (Marshal.IsComObject(pDeviceMgr)) Marshal.ReleaseComObject(pDeviceMgr);
            }
        }
        /// <summary>
        /// The operation is chosen from the Request attribute of the first Request element among
        /// xmlDocReq's top-level nodes; xmlObj is not read. Names are compared exactly, and a
        /// missing element, a missing attribute or an unknown name returns false.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            lock (_configurationLock)
            {
                // Obtem o input program atravez do request 
                XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
                if (xmlRequest == null)
                    return false;
                XmlAttribute attrRequest = XmlHelper.GetAttributeByName(xmlRequest, "Request");
                if (attrRequest == null)
                    return false;

                if (attrRequest.Value == "GetConfiguration")
                {
                    return GetConfiguration(xmlResult);
                }
                else if (attrRequest.Value == "SetConfiguration")
                {
                    return SetConfiguration(xmlRequest, xmlResult);
                }
                else if (attrRequest.Value == "GetStatistics")
                {
                    return GetStatistics(xmlResult);
                }
                else if (attrRequest.Value == "ListProgram")
                {
                    return ListPrograms(xmlDocRes, xmlResult);
                }
                else if (attrRequest.Value == "AddProgram")
                {
                    return AddProgram(xmlRequest, xmlDocRes, xmlResult);
                }
                else if (attrRequest.Value == "RemoveProgram")
                {
                    return RemoveProgram(xmlRequest, xmlResult);
                }
                else if (attrRequest.Value == "SetClocks")
                {
                    return SetClocks(xmlRequest, xmlResult);
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Opens the graph by _graph.GraphName through its own SLGraphMgr, not through any graph
        /// passed elsewhere, and reports the device's live configuration string. It returns false
        /// when the graph or the device cannot be found.
        /// </summary>
        bool GetConfiguration(XmlNode xmlResult)
        {
            // Cria o graph manager que vai alocar um graph 
            ISLGraphMgr pGraphMgr = new SLGraphMgr();
            ISLGraph pSLGraph = null;
            ISLConfig pInterfaceConfig = null;
            try
            {
                // Carrega o grafo associado
                pSLGraph = pGraphMgr.GetGraphByName(_graph.GraphName) as ISLGraph;
                if (pSLGraph == null)
                    return false;
                pInterfaceConfig = GetInputDevice(pSLGraph, _componentId) as ISLConfig;
                if (pInterfaceConfig == null)
                    return false;
                XmlHelper.AppendAttribute(xmlResult, "Configuration", pInterfaceConfig.Get());
                return true;
            }
            finally
            {
                // Every COM reference taken in the try is released here, in reverse order of
                // acquisition, on both the success path and the early returns.
                if (pInterfaceConfig != null)
                    if (Marshal.IsComObject(pInterfaceConfig)) Marshal.ReleaseComObject(pInterfaceConfig);
                if (pSLGraph != null)
                    if (Marshal.IsComObject(pSLGraph)) Marshal.ReleaseComObject(pSLGraph);
                if (Marshal.IsComObject(pGraphMgr)) Marshal.ReleaseComObject(pGraphMgr);
            }
        }
        /// <summary>
        /// Updates the stored identity and settings from the request, then removes the device from
        /// the live graph and creates it again only when something relevant arrived. For example, a
        /// request carrying only Configuration re-creates the device with the same identity, while
        /// one with a new FilterName also clears the streams of every program.
        /// </summary>
        bool SetConfiguration(XmlNode xmlRequest, XmlNode xmlResult)
        {
            // Cria o graph manager que vai alocar um graph 
            ISLGraphMgr pGraphMgr = new SLGraphMgr();
            ISLGraph pSLGraph = null;
            ISLConfig pInterfaceConfig = null;
            try
            {
                // Carrega o grafo associado
                pSLGraph = pGraphMgr.GetGraphByName(_graph.GraphName) as ISLGraph;
                if (pSLGraph == null)
                    return false;
                //  Vai buscar todos os atributos do xml 
                XmlAttribute attrDisplayName = XmlHelper.GetAttributeByName(xmlRequest, "DisplayName");
                if (attrDisplayName != null)
                {
                    // The display name is stored without any change to the graph; it only appears
                    // in later saves.
                    _displayName = attrDisplayName.Value;
                }

                bool restartNeeded = false;

                XmlAttribute attrFilterName = XmlHelper.GetAttributeByName(xmlRequest, "FilterName");
                XmlAttribute attrType = XmlHelper.GetAttributeByName(xmlRequest, "TypeDevice");
                if ((attrFilterName != null) && (attrType != null))
                {
                    // Change detection ignores case, but CreateDevice matches exactly, so a
                    // request with "2" against a stored "2" causes no restart, and a stored null
                    // filter or type always causes one.
                    if ((_filterName == null) || (_type == null) || (string.Compare(_filterName, attrFilterName.Value, true) != 0) || (string.Compare(_type, attrType.Value, true) != 0))
                    {
                        _filterName = attrFilterName.Value;
                        _type = attrType.Value;
                        restartNeeded = true;
                    }
                }
                XmlAttribute attrSubtype = XmlHelper.GetAttributeByName(xmlRequest, "SubtypeDevice");
                if (attrSubtype != null)
                {
                    // When no subtype was set before, any SubtypeDevice attribute counts as a
                    // change; for example, a null _subtype with "3" sets restartNeeded.
                    if ((string.IsNullOrEmpty(_subtype) == true) || (string.Compare(_subtype, attrSubtype.Value, true) != 0))
                    {
                        _subtype = attrSubtype.Value;
                        restartNeeded = true;
                    }
                }

                bool configurationNeeded = false;

                XmlAttribute attrConfiguration = XmlHelper.GetAttributeByName(xmlRequest, "Configuration");
                // Any Configuration attribute triggers re-creation, even if its value equals the
                // stored one.
                if (attrConfiguration != null)
                {
                    _configuration = attrConfiguration.Value;
                    configurationNeeded = true;
                }

                // Só faz as alterações no filtro se for necessário
                if ((restartNeeded || configurationNeeded))
                {
                    // Vai buscar o input device
                    pInterfaceConfig = GetInputDevice(pSLGraph, _componentId) as ISLConfig;
                    // Remove o input device do graph
                    if (pInterfaceConfig != null)
                        pSLGraph.RemoveInputDevice(pInterfaceConfig);
                    // Cria de novo o input device
                    CreateDevice(pSLGraph);
                }

                // Streams are cleared only on an identity change, because a new filter, type or
                // subtype may expose different streams; a settings-only change keeps them.
                if (restartNeeded)
                {
                    // Elimina os stream ids dos programas associados a mudança de input device
                    foreach (InputProgram inputProgram in _programs)
                        inputProgram.ClearStreams();
                }

                return true;
            }
            finally
            {
                if (pInterfaceConfig != null)
                    if (Marshal.IsComObject(pInterfaceConfig)) Marshal.ReleaseComObject(pInterfaceConfig);
                if (pSLGraph != null)
                    if (Marshal.IsComObject(pSLGraph)) Marshal.ReleaseComObject(pSLGraph);
                if (Marshal.IsComObject(pGraphMgr)) Marshal.ReleaseComObject(pGraphMgr);
            }
        }
        /// <summary>
        /// Asks the graph, through its ISLDeviceStatistics interface, for statistics on this device
        /// and returns them as a Statistics attribute; it returns false when the graph or the
        /// device is not found.
        /// </summary>
        bool GetStatistics(XmlNode xmlResult)
        {
            // Cria o graph manager que vai alocar um graph 
            ISLGraphMgr pGraphMgr = new SLGraphMgr();
            ISLGraph pSLGraph = null;
            ISLConfig pInputConfig = null;
            try
            {
                // Carrega o grafo associado
                pSLGraph = pGraphMgr.GetGraphByName(_graph.GraphName) as ISLGraph;
                if (pSLGraph == null)
                    return false;

                ISLDeviceStatistics pIStats = pSLGraph as ISLDeviceStatistics;

                pInputConfig = GetInputDevice(pSLGraph, _componentId) as ISLConfig;
                if (pInputConfig == null)
                    return false;
                string statistics = pIStats.GetStatistics(pInputConfig);
                XmlHelper.AppendAttribute(xmlResult, "Statistics", statistics);
                return true;
            }
            finally
            {
                if (pInputConfig != null)
                    if (Marshal.IsComObject(pInputConfig)) Marshal.ReleaseComObject(pInputConfig);
                if (pSLGraph != null)
                    if (Marshal.IsComObject(pSLGraph)) Marshal.ReleaseComObject(pSLGraph);
                if (Marshal.IsComObject(pGraphMgr)) Marshal.ReleaseComObject(pGraphMgr);
            }
        }
        /// <summary>
        /// Returns false and leaves the list unchanged when Id is missing or matches no program,
        /// compared ignoring case.
        /// </summary>
        bool RemoveProgram(XmlNode xmlRequest, XmlNode xmlResult)
        {
            // Obtem o progId a remover atravez do request 
            XmlAttribute attrId = XmlHelper.GetAttributeByName(xmlRequest, "Id");
            if (attrId == null)
                return false;
            String progId = attrId.Value;
            InputProgram inputProgram = GetProgramById(progId);
            if (inputProgram == null)
                return false;
            // Remove todos os link com os output devices(off e online) associados
            inputProgram.RemoveOutputProgramsLocal();
            // The program's links to output programs are removed before it leaves the list.
            _programs.Remove(inputProgram);
            return true;
        }
        /// <summary>
        /// The program is built from the request node itself, and its CheckStreams result does not
        /// stop it from being added; the saved program, including its new id, is written into the
        /// result.
        /// </summary>
        bool AddProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // Cria o novo input program (O prog id é gerado no construtor) 
            InputProgram inputProgram = new InputProgram(_graph, this, xmlRequest);
            inputProgram.CheckStreams();
            _programs.Add(inputProgram);
            inputProgram.Save(xmlDocRes, xmlResult);
            return true;
        }
        bool ListPrograms(XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            foreach (InputProgram inputProgram in _programs)
                inputProgram.Save(xmlDocRes, xmlResult);
            return true;
        }
        /// <summary>
        /// The graph holds a single DeviceWithClocks, so this replaces whichever device held the
        /// clocks before. It takes effect on the next CreateDevice or Save, not on the running
        /// graph.
        /// </summary>
        bool SetClocks(XmlNode xmlRequest, XmlNode xmlResult)
        {
            _graph.DeviceWithClocks = this;
            return true;
        }

        /// <summary>
        /// Writes only the identity attributes that are set; the graph, the settings and the
        /// programs are not read.
        /// </summary>
        internal void Save(ISLGraph slGraph, XmlDocument xmlDoc, XmlNode xmlInputDevices)
        {
            lock (_configurationLock)
            {
                XmlNode xmlInputDevice = (XmlNode)xmlInputDevices.AppendChild(xmlDoc.CreateElement("InputDevice"));
                XmlHelper.AppendAttribute(xmlInputDevice, "Id", _id);
                if (_displayName != null)
                    XmlHelper.AppendAttribute(xmlInputDevice, "DisplayName", _displayName);
                if ((_filterName != null) && (_type != null))
                {
                    XmlHelper.AppendAttribute(xmlInputDevice, "FilterName", _filterName);
                    XmlHelper.AppendAttribute(xmlInputDevice, "TypeDevice", _type);
                }
                if (string.IsNullOrEmpty(_subtype) == false)
                {
                    XmlHelper.AppendAttribute(xmlInputDevice, "SubtypeDevice", _subtype);
                }
                // Writes "True", the exact text the constructor looks for when the file is loaded
                // again.
                if (_graph.DeviceWithClocks == this)
                {
                    XmlHelper.AppendAttribute(xmlInputDevice, "HasClocks", "True");
                }
            }
        }
        /// <summary>
        /// Writes the same identity attributes as Save, then the device's settings and each
        /// program's configuration under the new InputDevice element.
        /// </summary>
        internal void SaveConfiguration(ISLGraph slGraph, XmlDocument xmlDoc, XmlNode xmlInputDevices)
        {
            lock (_configurationLock)
            {
                XmlNode xmlInputDevice = (XmlNode)xmlInputDevices.AppendChild(xmlDoc.CreateElement("InputDevice"));
                XmlHelper.AppendAttribute(xmlInputDevice, "Id", _id);
                if (_displayName != null)
                    XmlHelper.AppendAttribute(xmlInputDevice, "DisplayName", _displayName);
                if ((_filterName != null) && (_type != null))
                {
                    XmlHelper.AppendAttribute(xmlInputDevice, "FilterName", _filterName);
                    XmlHelper.AppendAttribute(xmlInputDevice, "TypeDevice", _type);
                }
                if (string.IsNullOrEmpty(_subtype) == false)
                {
                    XmlHelper.AppendAttribute(xmlInputDevice, "SubtypeDevice", _subtype);
                }
                if (_graph.DeviceWithClocks == this)
                {
                    XmlHelper.AppendAttribute(xmlInputDevice, "HasClocks", "True");
                }
                ISLConfig slConfig = GetInputDevice(slGraph, _componentId) as ISLConfig;
                try
                {
                    // The live settings from the device in the graph are preferred; the cached
                    // _configuration is used when the device is not found, and an empty string
                    // when neither exists.
                    string configuration = "";
                    if (slConfig != null)
                        configuration = slConfig.Get();
                    else if (_configuration != null)
                        configuration = _configuration;

                    XmlDocument xmlDocumentAux = new XmlDocument();
                    // Wrapping in Root lets a settings string with several top-level elements, or
                    // none, parse as one document; an empty string becomes "<Root></Root>". Text
                    // that is not well-formed makes LoadXml throw, and that exception leaves the
                    // method after slConfig is released.
                    xmlDocumentAux.LoadXml("<Root>" + configuration + "</Root>");
                    XmlNode xmlNodeAux = XmlHelper.GetFirtsElementByName("Root", xmlDocumentAux.ChildNodes);
                    XmlHelper.CopyNode(xmlDoc, xmlInputDevice, xmlNodeAux);
                    
                    foreach (InputProgram inputProgram in _programs)
                        inputProgram.SaveConfiguration(xmlDoc, xmlInputDevice);
                    return;
                }
                finally
                {
                    if (slConfig != null)
                        if (Marshal.IsComObject(slConfig)) Marshal.ReleaseComObject(slConfig);
                }
            }
        }
        /// <summary>
        /// Looks the device up once and hands the same reference to every program, releasing it
        /// only after the loop; when the device is not in the graph, each program receives null.
        /// </summary>
        internal void LoadComponents(ISLGraph slGraph, SLEnumTitleEngine slSDTEEnum, SLEnumTitleEngine slHDTEEnum, SLEnumEncoder slMPEG2Enum, SLEnumEncoder slAVCEnum)
        {
            ISLInputDevice pSLInputDevice = null;
            try
            {
                pSLInputDevice = GetInputDevice(slGraph, _componentId);

                foreach (InputProgram inputProgram in _programs)
                {
                    inputProgram.LoadComponents(slGraph, slSDTEEnum, slHDTEEnum, slMPEG2Enum, slAVCEnum, pSLInputDevice);
                }
            }
            finally
            {
                if (pSLInputDevice != null)
                    if (Marshal.IsComObject(pSLInputDevice)) Marshal.ReleaseComObject(pSLInputDevice);
            }
        }
        /// <summary>
        /// Same as LoadComponents, with the splicer enumeration also passed to each program.
        /// </summary>
        internal void LoadComponents2(ISLGraph slGraph, SLEnumTitleEngine slSDTEEnum, SLEnumTitleEngine slHDTEEnum, SLEnumEncoder slMPEG2Enum, SLEnumEncoder slAVCEnum, SLEnumSplicer slSplicerEnum)
        {
            ISLInputDevice pSLInputDevice = null;
            try
            {
                pSLInputDevice = GetInputDevice(slGraph, _componentId);

                foreach (InputProgram inputProgram in _programs)
                {
                    inputProgram.LoadComponents2(slGraph, slSDTEEnum, slHDTEEnum, slMPEG2Enum, slAVCEnum, slSplicerEnum, pSLInputDevice);
                }
            }
            finally
            {
                if (pSLInputDevice != null)
                    if (Marshal.IsComObject(pSLInputDevice)) Marshal.ReleaseComObject(pSLInputDevice);
            }
        }
        internal void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            foreach (InputProgram inputProgram in _programs)
                inputProgram.RemoveOutputProgramsLocal(outputDevice);
        }
        internal void RemoveOutputProgramsLocal()
        {
            foreach (InputProgram inputProgram in _programs)
                inputProgram.RemoveOutputProgramsLocal();
        }
        /// <summary>
        /// Every program's CheckStreams is called even after one fails, and the result is false if
        /// any of them failed; an empty list gives true.
        /// </summary>
        internal bool CheckProgramsStreams()
        {
            bool ok = true;
            foreach (InputProgram inputProgram in _programs)
                if (inputProgram.CheckStreams() == false)
                    ok = false;
            return ok;
        }
        internal InputProgram GetInputProgram(TitleEngine titleEngine)
        {
            foreach (InputProgram inputProgram in _programs)
                if (inputProgram.ContainsTitleEngine(titleEngine))
                    return inputProgram;
            return null;
        }
        /// <summary>
        /// Checks the encoders attached directly to each program, then the encoders under its title
        /// engines, and returns the first program in list order that contains the encoder.
        /// </summary>
        internal InputProgram GetInputProgram(Encoder encoder)
        {
            foreach (InputProgram inputProgram in _programs)
            {
                if (inputProgram.ContainsEncoder(encoder))
                    return inputProgram;
                IEnumerator<TitleEngine> eTitleEngines = inputProgram.GetTitleEnginesEnumerator();
                eTitleEngines.Reset();
                while (eTitleEngines.MoveNext())
                {
                    if (eTitleEngines.Current.ContainsEncoder(encoder))
                        return inputProgram;
                }
            }
            return null;
        }
        /// <summary>
        /// For each program, in list order, checks its direct output programs, then its title
        /// engines and their encoders, then its own encoders, and then its splicers. The first
        /// program with any match is returned, or null when none matches.
        /// </summary>
        internal InputProgram GetInputProgram(OutputProgram outputProgram)
        {
            foreach (InputProgram inputProgram in _programs)
            {
                if (inputProgram.ContainsOutputProgram(outputProgram))
                    return inputProgram;
                IEnumerator<TitleEngine> eTitleEngines = inputProgram.GetTitleEnginesEnumerator();
                eTitleEngines.Reset();
                while (eTitleEngines.MoveNext())
                {
                    if (eTitleEngines.Current.ContainsOutputProgram(outputProgram))
                        return inputProgram;
                    IEnumerator<Encoder> eEncoders = eTitleEngines.Current.GetEncodersEnumerator();
                    eEncoders.Reset();
                    while (eEncoders.MoveNext())
                    {
                        if (eEncoders.Current.ContainsOutputPrograms(outputProgram))
                            return inputProgram;
                    }
                }
                IEnumerator<Encoder> eEncoders2 = inputProgram.GetEncodersEnumerator();
                eEncoders2.Reset();
                while (eEncoders2.MoveNext())
                {
                    if (eEncoders2.Current.ContainsOutputPrograms(outputProgram))
                        return inputProgram;
                }
                IEnumerator<Splicer> eSplicers = inputProgram.GetSplicersEnumerator();
                eSplicers.Reset();
                while (eSplicers.MoveNext())
                {
                    if (eSplicers.Current.ContainsOutputPrograms(outputProgram))
                        return inputProgram;
                }
            }
            return null;
        }

        internal InputProgram GetInputProgram(Splicer splicer)
        {
            foreach (InputProgram inputProgram in _programs)
                if (inputProgram.ContainsSplicer(splicer))
                    return inputProgram;
            return null;
        }
    }
}
