/*
 * Models one program of an input device: its streams with a per-stream "use" flag, plus the title
 * engines, encoders, splicers and output programs attached to it. The constructor reads the
 * program and its streams from XML, LoadLinks rebuilds the attached components from saved XML, and
 * LoadComponents or LoadComponents2 then push the use flags and languages into the live graph
 * before letting each component attach to the live program. At run time, ProcessRequest dispatches
 * XML requests under a lock. CheckStreams and UpdateStreams reconcile the stream list with the
 * live graph, reached through SLGraphMgr COM objects that are released in finally blocks. Save and
 * SaveConfiguration write the state back as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;

namespace SLGraphWrapper
{
    class InputProgram
    {
        /// <summary>
        /// _id comes from the Id attribute, or from a fresh GUID when that attribute is absent.
        /// _name stays null when there is no Name attribute, and the save methods then leave Name
        /// out.
        /// </summary>
        string _id, _name;
        InputDevice _inputDevice;
        Graph _graph;
        /// <summary>
        /// Program number used to find the live program through GetProgramByIndex. It keeps its
        /// default of 0 when no Number was given, which is why _indexNotSet is tracked separately.
        /// </summary>
        UInt32 _index;
        /// <summary>
        /// Tells a missing Number apart from a Number of 0. Only the constructor and
        /// SetConfiguration clear it, and both save methods write Number only when it is false.
        /// </summary>
        bool _indexNotSet = true;

        /// <summary>
        /// Output programs added here are also put into their OutputDevice's OutputPrograms list.
        /// Adding and removing must therefore touch both lists to keep them in step.
        /// </summary>
        List<OutputProgram> _outputPrograms = new List<OutputProgram>();
        List<TitleEngine> _titleEngines = new List<TitleEngine>();
        List<Encoder> _encoders = new List<Encoder>();
        List<Splicer> _splicers = new List<Splicer>();

        /// <summary>
        /// Maps each stream to its "use" flag. CheckStreams replaces this whole dictionary, so an
        /// enumerator taken earlier from GetStreamsEnumerator keeps walking the old instance.
        /// </summary>
        Dictionary<ProgramStream, bool> _streams = new Dictionary<ProgramStream, bool>();

        /// <summary>
        /// Taken only by ProcessRequest, so request handlers run one at a time. The other public
        /// methods (CheckStreams, UpdateStreams, Save, LoadComponents) do not take it.
        /// </summary>
        object _configurationLock = new object();

        /// <summary>
        /// Reads Number, Id and Name from the Program element, then its Stream children. The graph
        /// and input device are kept for later lookups of the live program.
        /// </summary>
        public InputProgram(Graph graph, InputDevice inputDevice, XmlNode xmlInputProgram)
        {
            _graph = graph;
            _inputDevice = inputDevice;
            // GetUintAttribute reports success through its return value. Only a Number that parses
            // clears _indexNotSet; otherwise _index keeps whatever the out argument left in it.
            if (XmlHelper.GetUintAttribute(xmlInputProgram, "Number", out _index))
                _indexNotSet = false;

            if (XmlHelper.GetAttributeByName(xmlInputProgram, "Id") != null)
                _id = XmlHelper.GetAttributeByName(xmlInputProgram, "Id").Value;
            else
                _id = Guid.NewGuid().ToString();

            // Name is optional; without it _name stays null.
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlInputProgram, "Name");
            if (attr != null)
                _name = attr.Value;

            LoadStreams(xmlInputProgram);
        }

        /// <summary>
        /// Walks the direct children of the given node and takes only elements named "Stream",
        /// compared case-insensitively. SetConfiguration reuses this with the request node, so a
        /// request lists streams in the same form as the configuration file.
        /// </summary>
        void LoadStreams(XmlNode xmlInputProgram)
        {
            foreach (XmlNode xmlStream in xmlInputProgram)
            {
                if ((xmlStream.NodeType == XmlNodeType.Element) && (string.Compare(xmlStream.Name, "Stream", true) == 0))
                {
                    string type = null;
                    XmlAttribute attr = XmlHelper.GetAttributeByName(xmlStream, "Type");
                    if (attr != null)
                        type = attr.Value;

                    string language = null;
                    attr = XmlHelper.GetAttributeByName(xmlStream, "Language");
                    if (attr != null)
                        language = attr.Value;

                    // Only the exact text "1" marks a stream as used; "true", "yes" or "01" all
                    // leave it unused.
                    bool use = false;
                    attr = XmlHelper.GetAttributeByName(xmlStream, "Use");
                    if ((attr != null) && (attr.Value == "1"))
                        use = true;

                    string name = string.Empty;
                    attr = XmlHelper.GetAttributeByName(xmlStream, "Name");
                    if (attr != null)
                        name = attr.Value;

                    int isScrambled = 0;
                    attr = XmlHelper.GetAttributeByName(xmlStream, "IsScrambled");
                    // TryParse sets the out value to 0 when it fails, so a malformed IsScrambled
                    // reads as 0. The same holds below for ServiceType and IsRunning, where any
                    // value above 255 also fails and gives 0.
                    if (attr != null)
                        int.TryParse(attr.Value, out isScrambled);

                    byte serviceType = 0;
                    attr = XmlHelper.GetAttributeByName(xmlStream, "ServiceType");
                    if (attr != null)
                        byte.TryParse(attr.Value, out serviceType);

                    byte isRunning = 0;
                    attr = XmlHelper.GetAttributeByName(xmlStream, "IsRunning");
                    if (attr != null)
                        byte.TryParse(attr.Value, out isRunning);

                    UInt32 pid;
                    // A Stream without a parsable PID is skipped together with all of its
                    // Substream children. If the new ProgramStream compares equal to a key already
                    // present, Dictionary.Add throws an ArgumentException.
                    if (XmlHelper.GetUintAttribute(xmlStream, "PID", out pid))
                    {
                        ProgramStream stream = new ProgramStream(pid, type, language, name, isScrambled, serviceType, isRunning);
                        _streams.Add(stream, use);
                        LoadSubstreams(stream, xmlStream);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the substreams of one stream from its "Substream" child elements (name compared
        /// case-insensitively). Each entry keeps the inner XML of its Settings child as text.
        /// </summary>
        void LoadSubstreams(ProgramStream stream, XmlNode xmlStream)
        {
            foreach (XmlNode xmlSubtream in xmlStream)
            {
                if ((xmlSubtream.NodeType == XmlNodeType.Element) && (string.Compare(xmlSubtream.Name, "Substream", true) == 0))
                {
                    UInt32 streamInfo, pid, bitRate = 0;
                    string language = string.Empty;
                    string settingsXml = string.Empty;
                    settingsXml = XmlHelper.GetChildsXml(xmlSubtream, "Settings");

                    // A substream needs both PID and StreamInfo to parse; otherwise it is dropped.
                    // AvrBitRate and Language are optional, and Language falls back to the empty
                    // string.
                    if (XmlHelper.GetUintAttribute(xmlSubtream, "PID", out pid) && XmlHelper.GetUintAttribute(xmlSubtream, "StreamInfo", out streamInfo))
                    {
                        XmlHelper.GetUintAttribute(xmlSubtream, "AvrBitRate", out bitRate);
                        XmlAttribute langAttr = XmlHelper.GetAttributeByName(xmlSubtream, "Language");
                        if (langAttr != null)
                            language = langAttr.Value;
                        // In C#'s default unchecked context, the uint-to-int casts wrap values
                        // above int.MaxValue to negative numbers.
                        stream.Substreams.Add(new ProgramSubstream(pid, (int)streamInfo, language, (int)bitRate, settingsXml));
                    }
                }
            }
        }

        internal string Id
        {
            get
            {
                return _id;
            }
        }
        internal UInt32 Index
        {
            get
            {
                return _index;
            }
        }

        /// <summary>
        /// Each of these accessors returns the enumerator of the live list. Adding or removing
        /// components while it is in use invalidates it.
        /// </summary>
        public IEnumerator<Encoder> GetEncodersEnumerator()
        {
            return _encoders.GetEnumerator();
        }
        public bool ContainsEncoder(Encoder encoder)
        {
            return _encoders.Contains(encoder);
        }

        public IEnumerator<Splicer> GetSplicersEnumerator()
        {
            return _splicers.GetEnumerator();
        }
        public bool ContainsSplicer(Splicer splicer)
        {
            return _splicers.Contains(splicer);
        }

        public IEnumerator<TitleEngine> GetTitleEnginesEnumerator()
        {
            return _titleEngines.GetEnumerator();
        }
        public bool ContainsTitleEngine(TitleEngine titleEngine)
        {
            return _titleEngines.Contains(titleEngine);
        }

        public IEnumerator<OutputProgram> GetOutputProgramsEnumerator()
        {
            return _outputPrograms.GetEnumerator();
        }
        public bool ContainsOutputProgram(OutputProgram outputProgram)
        {
            return _outputPrograms.Contains(outputProgram);
        }

        /// <summary>
        /// Returns the dictionary's struct enumerator by value. Each pair gives the stream and its
        /// use flag.
        /// </summary>
        public Dictionary<ProgramStream, bool>.Enumerator GetStreamsEnumerator()
        {
            return _streams.GetEnumerator();
        }

        /// <summary>
        /// Linear search comparing ids case-insensitively. It returns the first match, or null when
        /// there is none. GetEncoder and GetSplicer below follow the same rule.
        /// </summary>
        public TitleEngine GetTitleEngine(string id)
        {
            foreach (TitleEngine te in _titleEngines)
            {
                if (string.Compare(te.Id, id, true) == 0)
                    return te;
            }
            return null;
        }
        public Encoder GetEncoder(string id)
        {
            foreach (Encoder enc in _encoders)
            {
                if (string.Compare(enc.Id, id, true) == 0)
                    return enc;
            }
            return null;
        }
        public Splicer GetSplicer(string id)
        {
            foreach (Splicer splicer in _splicers)
            {
                if (string.Compare(splicer.Id, id, true) == 0)
                    return splicer;
            }
            return null;
        }

        /// <summary>
        /// Finds the first "Request" element among the request document's top-level children and
        /// dispatches on its Request attribute, matched case-sensitively. It returns false when the
        /// element or attribute is missing or the request name is unknown. Otherwise it returns the
        /// handler's own result, which is written into xmlResult in xmlDocRes.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // The lock covers the whole dispatch, so a handler such as SetConfiguration never
            // overlaps with another request on the same program.
            lock (_configurationLock)
            {
                XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
                if (xmlRequest == null)
                    return false;

                XmlAttribute attrRequest = XmlHelper.GetAttributeByName(xmlRequest, "Request");
                if (attrRequest == null)
                    return false;

                if (attrRequest.Value == "AddTitleEngine")
                    return AddTitleEngine(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "RemoveTitleEngine")
                    return RemoveTitleEngine(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "AddEncoder")
                    return AddEncoder(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "RemoveEncoder")
                    return RemoveEncoder(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "AddSplicer")
                    return AddSplicer(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "RemoveSplicer")
                    return RemoveSplicer(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "AddOutputProgram")
                    return AddOutputProgram(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "RemoveOutputProgram")
                    return RemoveOutputProgram(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "SetConfiguration")
                    return SetConfiguration(xmlRequest, xmlDocRes, xmlResult);
                else if (attrRequest.Value == "GetStreamsInfo")
                    return GetStreamsInfo(xmlResult);
                else
                    return false;
            }
        }

        /// <summary>
        /// Replaces the program's number, name and stream list with those in the request, then
        /// checks them against the live graph. Number is parsed with the invariant culture.
        /// </summary>
        bool SetConfiguration(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlRequest, "Number");
            if (attr != null)
            {
                // A non-numeric or negative Number makes Convert.ToUInt32 throw here, before the
                // try block, so the exception leaves ProcessRequest instead of being reported in
                // xmlResult.
                _index = Convert.ToUInt32(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                _indexNotSet = false;
            }
            attr = XmlHelper.GetAttributeByName(xmlRequest, "Name");
            if (attr != null)
                _name = attr.Value;

            // Streams not listed in the request are dropped here. CheckStreams then keeps only
            // those still present in the live program, and it may reset every use flag.
            _streams.Clear();
            LoadStreams(xmlRequest);

            try
            {
                return CheckStreams();
            }
            catch (Exception ex)
            {
                // Any exception from CheckStreams is reported in the result as error 1 with its
                // message, and the request returns false.
                XmlHelper.AddErrorDescription(xmlResult, 1, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Overload that refreshes substreams from the live graph instead of from XML. A null
        /// argument leaves the existing substreams untouched. Otherwise the list is cleared and
        /// rebuilt, one entry per index reported by GetCountStream.
        /// </summary>
        void LoadSubstreams(ProgramStream stream, SLGraphInstanceLib.ISLDSDProgramInfo2 dsdProgInfo2)
        {
            if (dsdProgInfo2 == null)
                return;

            int countStream = dsdProgInfo2.GetCountStream();
            stream.Substreams.Clear();
            for (int i = 0; i < countStream; i++)
            {
                ushort pid;
                int streamInfo;
                string language = string.Empty;
                int avrBitRate = 0;
                string encoderConfigXml = "";
                dsdProgInfo2.GetStreamInfoByIndexEx(i, out pid, out streamInfo, out language, out avrBitRate);
                // ISLDSDProgramInfo3 is optional. When the object does not expose it,
                // encoderConfigXml stays empty for this substream.
                SLGraphInstanceLib.ISLDSDProgramInfo3 dsdProgInfo3 = dsdProgInfo2 as SLGraphInstanceLib.ISLDSDProgramInfo3;
                if (dsdProgInfo3 != null)
                {
                    dsdProgInfo3.GetEncoderConfigByPid(pid, out encoderConfigXml);
                }
                stream.Substreams.Add(new ProgramSubstream(pid, streamInfo, language, avrBitRate, encoderConfigXml));
            }
            return;
        }

        /// <summary>
        /// Appends one Substream element per index, with PID, StreamInfo, Language and AvrBitRate,
        /// to the given Stream element. It returns false only for a null argument and true
        /// otherwise, even when there are no substreams.
        /// </summary>
        bool GetSubstreamsInfo(XmlNode xmlStream, SLGraphInstanceLib.ISLDSDProgramInfo2 dsdProgInfo2)
        {
            if (dsdProgInfo2 == null)
                return false;

            int countStream = dsdProgInfo2.GetCountStream();
            for (int i = 0; i < countStream; i++)
            {
                XmlNode np = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Substream"));
                ushort pid;
                int streamInfo;
                string language;
                int avrBitRate;
                dsdProgInfo2.GetStreamInfoByIndexEx(i, out pid, out streamInfo, out language, out avrBitRate);
                XmlHelper.AppendAttribute(np, "PID", pid.ToString(System.Globalization.CultureInfo.InvariantCulture));
                XmlHelper.AppendAttribute(np, "StreamInfo", streamInfo.ToString(System.Globalization.CultureInfo.InvariantCulture));
                XmlHelper.AppendAttribute(np, "Language", language);
                XmlHelper.AppendAttribute(np, "AvrBitRate", avrBitRate.ToString(System.Globalization.CultureInfo.InvariantCulture));

                SLGraphInstanceLib.ISLDSDProgramInfo3 dsdProgInfo3 = dsdProgInfo2 as SLGraphInstanceLib.ISLDSDProgramInfo3;
                if (dsdProgInfo3 != null)
                {
                    try
                    {
                        string encoderConfigXml = string.Empty;
                        dsdProgInfo3.GetEncoderConfigByPid(pid, out encoderConfigXml);
                        // Wraps the encoder configuration in a Settings root so that it parses as
                        // one document; for example "<A/>" becomes "<Settings><A/></Settings>",
                        // and an empty configuration becomes an empty Settings element.
                        encoderConfigXml = string.Format("<{0}>{1}</{2}>", "Settings", encoderConfigXml, "Settings");
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(encoderConfigXml);
                        // The parsed node belongs to a separate XmlDocument, and AppendChild
                        // throws for a node from another document, so it is imported into the
                        // response document first.
                        XmlNode importNode = np.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);
                        np.AppendChild(importNode);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Answers GetStreamsInfo by describing each live stream of this program as a Stream
        /// element under xmlResult. It returns false if the graph or the program is not found. It
        /// returns true otherwise, even when individual streams could not be described.
        /// </summary>
        bool GetStreamsInfo(XmlNode xmlResult)
        {
            SLGraphServiceLib.ISLGraphMgr slGraphMgr = new SLGraphServiceLib.SLGraphMgr();
            SLGraphInstanceLib.ISLGraph slGraph = null;
            SLGraphInstanceLib.SLProgram slProgram = null;
            try
            {
                // The graph is looked up by name through a new SLGraphMgr, which the finally block
                // always releases.
                slGraph = slGraphMgr.GetGraphByName(_graph.GraphName) as SLGraphInstanceLib.ISLGraph;
                if (slGraph == null)
                    return false;

                slProgram = _inputDevice.GetProgramByIndex(slGraph, _index);
                if (slProgram == null)
                    return false;

                var countStream = slProgram.GetCountStream();
                for (uint i = 0; i < countStream; ++i)
                {
                    // The Stream element is appended before any stream call is made. A stream that
                    // fails partway therefore leaves an element with only the attributes written
                    // so far, or none.
                    XmlNode xmlStream = xmlResult.AppendChild(xmlResult.OwnerDocument.CreateElement("Stream"));
                    var stream = slProgram.GetStreamByIndex(i);
                    try
                    {
                        // A hard cast: if the stream does not expose ISLStream, the
                        // InvalidCastException is swallowed by the outer catch and the element
                        // stays empty.
                        var stream2 = (ISLStream)stream;
                        var pid = stream2.GetStreamPID();
                        XmlHelper.AppendAttribute(xmlStream, "PID", pid.ToString(System.Globalization.CultureInfo.InvariantCulture));

                        AMMediaType mediaType = null;
                        try
                        {
                            mediaType = stream2.GetMediaType();
                            // Video details are tried first; the audio details are written only
                            // when the video helper returns false.
                            if (!StreamInfoHelper.GetVideoStreamInfo(xmlStream, mediaType))
                                StreamInfoHelper.GetAudioStreamInfo(xmlStream, mediaType);
                        }
                        catch
                        {
                        }
                        // The media type is freed whether or not the helpers succeeded, because
                        // the inner catch swallows their failures.
                        if (mediaType != null)
                            Utils.FreeAMMediaType(mediaType);

                        // Service details (name, scrambling, service type, running state) and
                        // substreams are added only when the stream object exposes
                        // ISLDSDProgramInfo2.
                        SLGraphInstanceLib.ISLDSDProgramInfo2 dsdProgInfo2 = stream as SLGraphInstanceLib.ISLDSDProgramInfo2;
                        if (dsdProgInfo2 != null)
                        {
                            string name = string.Empty;
                            int isScrambled = 0;
                            byte serviceType = 0;
                            byte isRunning = 1;
                            int serviceID;
                            ushort pcrPID, pmtPID;
                            dsdProgInfo2.GetProgramInfoEx(out serviceID, out pcrPID, out pmtPID, out name, out isScrambled, out serviceType, out isRunning);
                            XmlHelper.AppendAttribute(xmlStream, "Name", name);
                            XmlHelper.AppendAttribute(xmlStream, "IsScrambled", isScrambled.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            XmlHelper.AppendAttribute(xmlStream, "ServiceType", serviceType.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            XmlHelper.AppendAttribute(xmlStream, "IsRunning", isRunning.ToString(System.Globalization.CultureInfo.InvariantCulture));

                            GetSubstreamsInfo(xmlStream, dsdProgInfo2);
                        }

                    }
                    catch { }
                    finally
                    {
                        // Each stream's COM reference is released at the end of its own iteration,
                        // including when it failed.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(stream)) System.Runtime.InteropServices.Marshal.ReleaseComObject(stream);
                    }
                }
                return true;
            }
            finally
            {
                // The manager is always released; the program and graph are released only if they
                // were obtained before a return or an exception.
                if (System.Runtime.InteropServices.Marshal.IsComObject(slGraphMgr)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slGraphMgr);
                if (slProgram != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slProgram)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slProgram);
                if (slGraph != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slGraph)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slGraph);
            }
        }

        /// <summary>
        /// Reconciles _streams with the live program and keeps the use flags of streams that still
        /// exist. Example: if _streams holds PID 100 video (used) and PID 200 audio (unused), and
        /// the live program has 100 video and 300 audio, the result is {100 used, 300 unused} and
        /// the method returns true. If the live program lacks 100, every flag is reset to unused,
        /// the output streams are cleared, and it returns false.
        /// </summary>
        public bool CheckStreams()
        {
            SLGraphServiceLib.ISLGraphMgr slGraphMgr = new SLGraphServiceLib.SLGraphMgr();
            SLGraphInstanceLib.ISLGraph slGraph = null;
            SLGraphInstanceLib.SLProgram slProgram = null;
            try
            {
                // If the graph is not found, nothing is changed and false is returned.
                slGraph = slGraphMgr.GetGraphByName(_graph.GraphName) as SLGraphInstanceLib.ISLGraph;
                if (slGraph == null)
                    return false;

                slProgram = _inputDevice.GetProgramByIndex(slGraph, _index);
                // With no live program, every stream is dropped and the downstream output programs
                // are cleared before false is returned.
                if (slProgram == null)
                {
                    _streams.Clear();
                    UpdateOutputStreams();
                    return false;
                }

                Dictionary<ProgramStream, bool> newStreams = new Dictionary<ProgramStream, bool>();
                var countStream = slProgram.GetCountStream();
                for (uint i = 0; i < countStream; ++i)
                {
                    var stream = slProgram.GetStreamByIndex(i);
                    var stream2 = stream as ISLStream;
                    var progInfo2 = stream as SLGraphInstanceLib.ISLDSDProgramInfo2;
                    try
                    {
                        string mediaName = null;
                        AMMediaType mediaType = null;
                        string language = null;
                        try
                        {
                            // A stream whose language cannot be read still gets through with a
                            // null language.
                            language = stream.GetLang();
                        }
                        catch { }

                        try
                        {
                            // If the media type cannot be read, mediaName stays null and matching
                            // below compares Type against null.
                            mediaType = stream2.GetMediaType();
                            mediaName = MediaType.GetNameByGuid(mediaType.majorType, mediaType.subType);
                        }
                        catch { }
                        if (mediaType != null)
                            Utils.FreeAMMediaType(mediaType);

                        // If the stream does not expose ISLStream, stream2 is null and this
                        // throws; the outer catch then skips the stream entirely.
                        var pid = stream2.GetStreamPID();
                        bool match = false;
                        foreach (KeyValuePair<ProgramStream, bool> current in _streams)
                        {
                            // A match needs both the same PID and the same type name, compared
                            // ordinally. A matched stream keeps its existing key object, use flag,
                            // language and name; only its substreams are refreshed.
                            if ((current.Key.PID == pid) && (current.Key.Type == mediaName))
                            {
                                // If two live streams match the same existing key, the second Add
                                // throws and that stream is skipped by the catch.
                                newStreams.Add(current.Key, current.Value);
                                LoadSubstreams(current.Key, progInfo2);
                                match = true;
                                break;
                            }
                        }
                        if (!match)
                        {
                            string name = string.Empty;
                            int isScrambled = 0;
                            byte serviceType = 0;
                            byte isRunning = 1;
                            if (progInfo2 != null)
                            {
                                int serviceID;
                                ushort pcrPID, pmtPID;
                                progInfo2.GetProgramInfoEx(out serviceID,  out pcrPID, out pmtPID, out name, out isScrambled, out serviceType, out isRunning);
                            }
                            // A stream not seen before starts unused. Service details come from
                            // ISLDSDProgramInfo2 when available, with isRunning defaulting to 1.
                            var stream3 = new ProgramStream(pid, mediaName, language, name, isScrambled, serviceType, isRunning);
                            LoadSubstreams(stream3, progInfo2);
                            newStreams.Add(stream3, false);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(stream)) System.Runtime.InteropServices.Marshal.ReleaseComObject(stream);
                    }
                }
                // check if all streams in use exists in new configuration
                foreach (KeyValuePair<ProgramStream, bool> current in _streams)
                {
                    // Unused streams that vanished are dropped silently; only a used stream that
                    // is missing forces the reset below. Matched streams reuse the same key
                    // objects, so ContainsKey finds them.
                    if (current.Value)
                    {
                        if (!newStreams.ContainsKey(current.Key))
                        {
                            // _streams is the collection being enumerated. The return right after
                            // this block is what keeps the next MoveNext from throwing on the
                            // modified dictionary.
                            _streams.Clear();
                            foreach (KeyValuePair<ProgramStream, bool> newStream in newStreams)
                            {
                                _streams.Add(newStream.Key, false);
                            }
                            UpdateOutputStreams();
                            return false;
                        }
                    }
                }
                // Replaces the dictionary instance instead of copying into it.
                _streams = newStreams;
                return true;
            }
            finally
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(slGraphMgr)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slGraphMgr);
                if (slProgram != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slProgram)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slProgram);
                if (slGraph != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slGraph)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slGraph);
            }
        }

        /// <summary>
        /// Rebuilds _streams from the live program, with every stream marked unused. The list is
        /// cleared before the graph lookup, so a missing graph leaves it empty and returns false
        /// without clearing the output programs. A missing program leaves it empty, clears the
        /// output programs and returns true.
        /// </summary>
        public bool UpdateStreams()
        {
            _streams.Clear();

            SLGraphServiceLib.ISLGraphMgr slGraphMgr = new SLGraphServiceLib.SLGraphMgr();
            SLGraphInstanceLib.ISLGraph slGraph = null;
            SLGraphInstanceLib.SLProgram slProgram = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(_graph.GraphName) as SLGraphInstanceLib.ISLGraph;
                if (slGraph == null)
                    return false;

                slProgram = _inputDevice.GetProgramByIndex(slGraph, _index);
                if (slProgram != null)
                {
                    var countStream = slProgram.GetCountStream();
                    for (uint i = 0; i < countStream; ++i)
                    {
                        var stream = slProgram.GetStreamByIndex(i);
                        var stream2 = stream as ISLStream;
                        AMMediaType mediaType = null;
                        string language = null;
                        try
                        {
                            language = stream.GetLang();
                        }
                        catch { }

                        // A failure anywhere in this block skips the stream. A null media type,
                        // for example, throws at GetNameByGuid and is caught.
                        try
                        {
                            mediaType = stream2.GetMediaType();

                            var pid = stream2.GetStreamPID();
                            var mediaName = MediaType.GetNameByGuid(mediaType.majorType, mediaType.subType);
                            string name = string.Empty;
                            int isScrambled = 0;
                            byte serviceType = 0;
                            byte isRunning = 1;
                            var progInfo2 = stream as SLGraphInstanceLib.ISLDSDProgramInfo2;
                            if (progInfo2 != null)
                            {
                                int serviceID;
                                ushort pcrPID, pmtPID;
                                progInfo2.GetProgramInfoEx(out serviceID, out pcrPID, out pmtPID, out name, out isScrambled, out serviceType, out isRunning);
                            }
                            var newStream = new ProgramStream(pid, mediaName, language, name, isScrambled, serviceType, isRunning);
                            // The stream is added before its substreams are loaded, so a failure
                            // inside LoadSubstreams keeps the stream with a partial substream
                            // list.
                            _streams.Add(newStream, false);
                            LoadSubstreams(newStream, progInfo2);
                        }
                        catch
                        {
                        }
                        if (mediaType != null)
                            Utils.FreeAMMediaType(mediaType);
                        // These releases sit after the catch rather than in a finally. They run
                        // because the try blocks above swallow every exception.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(stream)) System.Runtime.InteropServices.Marshal.ReleaseComObject(stream);
                    }
                }

                UpdateOutputStreams();
                return true;
            }
            finally
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(slGraphMgr)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slGraphMgr);
                if (slProgram != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slProgram)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slProgram);
                if (slGraph != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slGraph)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slGraph);
            }
        }

        /// <summary>
        /// Calls ClearStreams on every output program reachable from this program. That covers its
        /// own output programs, those of each title engine, those of each title engine's encoders,
        /// and those of its encoders and splicers. CheckStreams and UpdateStreams call it whenever
        /// the stream set is reset.
        /// </summary>
        void UpdateOutputStreams()
        {
            foreach (OutputProgram op in _outputPrograms)
            {
                op.ClearStreams();
            }
            foreach (TitleEngine te in _titleEngines)
            {
                var teOutputPrograms = te.GetOutputProgramsEnumerator();
                // Reset is called before each walk so that every one starts from the beginning of
                // the component's list.
                teOutputPrograms.Reset();
                while (teOutputPrograms.MoveNext())
                {
                    teOutputPrograms.Current.ClearStreams();
                }
                var enums = te.GetEncodersEnumerator();
                enums.Reset();
                while (enums.MoveNext())
                {
                    var op2 = enums.Current.GetOutputProgramsEnumerator();
                    op2.Reset();
                    while (op2.MoveNext())
                    {
                        op2.Current.ClearStreams();
                    }
                }
            }
            foreach (Encoder enc in _encoders)
            {
                var encOutputPrograms = enc.GetOutputProgramsEnumerator();
                encOutputPrograms.Reset();
                while (encOutputPrograms.MoveNext())
                {
                    encOutputPrograms.Current.ClearStreams();
                }
            }
            foreach (Splicer splicer in _splicers)
            {
                var splicerOutputPrograms = splicer.GetOutputProgramsEnumerator();
                splicerOutputPrograms.Reset();
                while (splicerOutputPrograms.MoveNext())
                {
                    splicerOutputPrograms.Current.ClearStreams();
                }
            }
        }

        /// <summary>
        /// Unlike the reconciling methods, this clears only the stream list and leaves the output
        /// programs' streams as they are.
        /// </summary>
        public void ClearStreams()
        {
            _streams.Clear();
        }

        /// <summary>
        /// Type "HD" selects engine type 1, and any other or missing value selects 0. The value is
        /// cast to SLTitleEngineType.
        /// </summary>
        bool AddTitleEngine(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlRequest, "Type");
            int type = ((attr != null) && (attr.Value == "HD")) ? 1 : 0;
            SLGraphInstanceLib.SLTitleEngineType jsType = (SLGraphInstanceLib.SLTitleEngineType)type;

            // Configuration is required: attr.Value is read without a null check. On success the
            // new engine's Id is returned in a TitleEngine element.
            attr = XmlHelper.GetAttributeByName(xmlRequest, "Configuration");
            TitleEngine titleEngine = new TitleEngine(_graph, jsType, attr.Value);
            _titleEngines.Add(titleEngine);
            XmlNode np = xmlResult.AppendChild(xmlDocRes.CreateElement("TitleEngine"));
            XmlHelper.AppendAttribute(np, "Id", titleEngine.Id);
            return true;
        }
        /// <summary>
        /// Finds the engine by the TitleEngine attribute, case-insensitively, and returns false
        /// when it is missing or unknown. The engine's output programs are detached from their
        /// devices before the engine is dropped from this program.
        /// </summary>
        bool RemoveTitleEngine(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute attrTitleEngine = XmlHelper.GetAttributeByName(xmlRequest, "TitleEngine");
            if (attrTitleEngine == null)
                return false;

            TitleEngine titleEngine = GetTitleEngine(attrTitleEngine.Value);
            if (titleEngine == null)
                return false;

            titleEngine.RemoveOutputProgramsLocal();
            _titleEngines.Remove(titleEngine);
            return true;
        }

        bool AddEncoder(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // The whole request node is handed to Encoder. The third argument is true here and
            // false when loading from saved XML in LoadLinks. The new Id is returned in an Encoder
            // element.
            Encoder encoder = new Encoder(_graph, xmlRequest, true);
            _encoders.Add(encoder);
            XmlNode np = xmlResult.AppendChild(xmlDocRes.CreateElement("Encoder"));
            XmlHelper.AppendAttribute(np, "Id", encoder.Id);
            return true;
        }
        /// <summary>
        /// Same lookup and detach order as RemoveTitleEngine, keyed by the Encoder attribute.
        /// </summary>
        bool RemoveEncoder(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute attrEncoder = XmlHelper.GetAttributeByName(xmlRequest, "Encoder");
            if (attrEncoder == null)
                return false;

            Encoder encoder = GetEncoder(attrEncoder.Value);
            if (encoder == null)
                return false;

            encoder.RemoveOutputProgramsLocal();
            _encoders.Remove(encoder);
            return true;
        }

        /// <summary>
        /// Mirrors AddEncoder for splicers; the new Id is returned in a Splicer element.
        /// </summary>
        bool AddSplicer(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            Splicer splicer = new Splicer(_graph, xmlRequest, true);
            _splicers.Add(splicer);
            XmlNode np = xmlResult.AppendChild(xmlDocRes.CreateElement("Splicer"));
            XmlHelper.AppendAttribute(np, "Id", splicer.Id);
            return true;
        }
        /// <summary>
        /// Same lookup and detach order as RemoveTitleEngine, keyed by the Splicer attribute.
        /// </summary>
        bool RemoveSplicer(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute attrSplicer = XmlHelper.GetAttributeByName(xmlRequest, "Splicer");
            if (attrSplicer == null)
                return false;

            Splicer splicer = GetSplicer(attrSplicer.Value);
            if (splicer == null)
                return false;

            splicer.RemoveOutputProgramsLocal();
            _splicers.Remove(splicer);
            return true;
        }

        /// <summary>
        /// Needs an OutputDevice attribute naming a device known to the graph. The new output
        /// program is registered on both the device and this program.
        /// </summary>
        bool AddOutputProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            var attr = XmlHelper.GetAttributeByName(xmlRequest, "OutputDevice");
            if (attr == null)
                return false;

            OutputDevice outputDevice = _graph.GetOutputDevice(attr.Value);
            if (outputDevice == null)
                return false;

            OutputProgram op = new OutputProgram(outputDevice, xmlRequest);
            outputDevice.OutputPrograms.Add(op);
            _outputPrograms.Add(op);
            // Unlike the other Add handlers, the Id goes straight onto xmlResult as an attribute
            // rather than onto a new child element.
            XmlHelper.AppendAttribute(xmlResult, "Id", op.Id);
            return true;
        }
        /// <summary>
        /// Finds the output program by its Number on the named device and removes it from both
        /// lists. List.Remove simply returns false for a list that does not hold it.
        /// </summary>
        bool RemoveOutputProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            var attr = XmlHelper.GetAttributeByName(xmlRequest, "OutputDevice");
            if (attr == null)
                return false;

            UInt32 number = 0;
            if (!XmlHelper.GetUintAttribute(xmlRequest, "Number", out number))
                return false;

            OutputDevice outputDevice = _graph.GetOutputDevice(attr.Value);
            if (outputDevice == null)
                return false;

            OutputProgram op = outputDevice.GetOutputProgramByIndex(number);
            if (op == null)
                return false;

            outputDevice.OutputPrograms.Remove(op);
            _outputPrograms.Remove(op);
            return true;
        }

        /// <summary>
        /// Writes a Program element with Id, Number (when set), Name (when set) and one Stream
        /// element per stream. Substreams and attached components are not written here;
        /// SaveConfiguration covers the components.
        /// </summary>
        public void Save(XmlDocument xmlDoc, XmlNode xmlInputDevice)
        {
            XmlNode xmlInputProgram = xmlInputDevice.AppendChild(xmlDoc.CreateElement("Program"));
            XmlHelper.AppendAttribute(xmlInputProgram, "Id", _id);
            if (!_indexNotSet)
                XmlHelper.AppendAttribute(xmlInputProgram, "Number", _index.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (_name != null)
                XmlHelper.AppendAttribute(xmlInputProgram, "Name", _name);

            foreach (KeyValuePair<ProgramStream, bool> current in _streams)
            {
                XmlNode xmlStream = xmlInputProgram.AppendChild(xmlDoc.CreateElement("Stream"));
                XmlHelper.AppendAttribute(xmlStream, "PID", current.Key.PID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (current.Key.Type != null)
                    XmlHelper.AppendAttribute(xmlStream, "Type", current.Key.Type);
                if (current.Key.Language != null)
                    XmlHelper.AppendAttribute(xmlStream, "Language", current.Key.Language);
                if (current.Value)
                    XmlHelper.AppendAttribute(xmlStream, "Use", "1");
                else
                    XmlHelper.AppendAttribute(xmlStream, "Use", "0");

                if (current.Key.Name != null)
                    XmlHelper.AppendAttribute(xmlStream, "Name", current.Key.Name);
                // These three values use ToString without a culture argument, unlike PID, which
                // uses the invariant culture.
                XmlHelper.AppendAttribute(xmlStream, "IsScrambled", current.Key.IsScrambled.ToString());
                XmlHelper.AppendAttribute(xmlStream, "ServiceType", current.Key.ServiceType.ToString());
                XmlHelper.AppendAttribute(xmlStream, "IsRunning", current.Key.IsRunning.ToString());
                XmlHelper.AppendAttribute(xmlStream, "Use", current.Value ? "1" : "0");
            }
        }

        /// <summary>
        /// Writes the program only when something is attached to it. The element is built detached
        /// and appended to xmlInputDevice only if at least one component's save returns true. A
        /// program with streams but no saved components is therefore left out.
        /// </summary>
        public void SaveConfiguration(XmlDocument xmlDoc, XmlNode xmlInputDevice)
        {
            if ((_outputPrograms.Count < 1) && (_encoders.Count < 1) && (_titleEngines.Count < 1) && (_splicers.Count < 1))
                return;

            XmlNode xmlInputProgram = xmlDoc.CreateElement("Program");

            XmlHelper.AppendAttribute(xmlInputProgram, "Id", _id);
            if (!_indexNotSet)
                XmlHelper.AppendAttribute(xmlInputProgram, "Number", _index.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (_name != null)
                XmlHelper.AppendAttribute(xmlInputProgram, "Name", _name);

            // Streams are written first, so they precede the component elements inside Program.
            foreach (KeyValuePair<ProgramStream, bool> current in _streams)
            {
                XmlNode xmlStream = xmlInputProgram.AppendChild(xmlDoc.CreateElement("Stream"));
                XmlHelper.AppendAttribute(xmlStream, "PID", current.Key.PID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (current.Key.Type != null)
                    XmlHelper.AppendAttribute(xmlStream, "Type", current.Key.Type);
                if (current.Key.Language != null)
                    XmlHelper.AppendAttribute(xmlStream, "Language", current.Key.Language);
                if (current.Key.Name != null)
                    XmlHelper.AppendAttribute(xmlStream, "Name", current.Key.Name);
                XmlHelper.AppendAttribute(xmlStream, "IsScrambled", current.Key.IsScrambled.ToString());
                XmlHelper.AppendAttribute(xmlStream, "ServiceType", current.Key.ServiceType.ToString());
                XmlHelper.AppendAttribute(xmlStream, "IsRunning", current.Key.IsRunning.ToString());
                XmlHelper.AppendAttribute(xmlStream, "Use", current.Value ? "1" : "0");
            }

            bool write = false;
            foreach (TitleEngine titleEngine in _titleEngines)
            {
                if (titleEngine.Save(xmlDoc, xmlInputProgram))
                    write = true;
            }
            foreach (Encoder encoder in _encoders)
            {
                if (encoder.Save(xmlDoc, xmlInputProgram))
                    write = true;
            }
            foreach (Splicer splicer in _splicers)
            {
                if (splicer.Save(xmlDoc, xmlInputProgram))
                    write = true;
            }
            foreach (OutputProgram outputProgram in _outputPrograms)
            {
                if (outputProgram.SaveConfiguration(xmlDoc, xmlInputProgram))
                    write = true;
            }

            if (write)
                xmlInputDevice.AppendChild(xmlInputProgram);
        }

        /// <summary>
        /// Rebuilds title engines, encoders, splicers and output programs from the children of a
        /// saved Program element. Element names match case-sensitively. The lists are appended to
        /// and never cleared, so loading the same element twice duplicates the components.
        /// </summary>
        public void LoadLinks(XmlNode xmlInputProgram)
        {
            foreach (XmlNode xmlObj in xmlInputProgram)
            {
                if (xmlObj.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (xmlObj.Name == "TitleEngine")
                    {
                        TitleEngine titleEngine = new TitleEngine(_graph, xmlObj);
                        // Each component loads its own links before it is added to this program.
                        titleEngine.LoadLinks(xmlObj);
                        _titleEngines.Add(titleEngine);
                    }
                    else if (xmlObj.Name == "Encoder")
                    {
                        Encoder encoder = new Encoder(_graph, xmlObj, false);
                        if (encoder != null)
                        {
                            encoder.LoadLinks(xmlObj);
                            _encoders.Add(encoder);
                        }
                    }
                    else if (xmlObj.Name == "Splicer")
                    {
                        Splicer splicer = new Splicer(_graph, xmlObj, false);
                        if (splicer != null)
                        {
                            splicer.LoadLinks(xmlObj);
                            _splicers.Add(splicer);
                        }
                    }
                    else if (string.Compare(xmlObj.Name, "OutputDevice") == 0)
                    {
                        // The OutputDevice child's Id selects the device. A missing Id or an
                        // unknown device skips the child silently.
                        var attr = XmlHelper.GetAttributeByName(xmlObj, "Id");
                        if (attr != null)
                        {
                            OutputDevice outputDevice = _graph.GetOutputDevice(attr.Value);
                            if (outputDevice != null)
                            {
                                OutputProgram op = new OutputProgram(outputDevice, xmlObj);
                                _outputPrograms.Add(op);
                                outputDevice.OutputPrograms.Add(op);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the saved use flags and languages onto the live streams of this program, then
        /// lets the title engines, encoders and output programs, in that order, attach to the live
        /// program. Splicers are handled only by LoadComponents2.
        /// </summary>
        internal void LoadComponents(
            SLGraphInstanceLib.ISLGraph slGraph,
            SLGraphInstanceLib.SLEnumTitleEngine slSDTEEnum,
            SLGraphInstanceLib.SLEnumTitleEngine slHDTEEnum,
            SLGraphInstanceLib.SLEnumEncoder slMPEG2Enum,
            SLGraphInstanceLib.SLEnumEncoder slAVCEnum,
            SLGraphServiceLib.ISLInputDevice slDevice)
        {
            SLGraphInstanceLib.SLProgram slProgram = null;
            try
            {
                // The result is used without a null check. Any exception propagates to the caller,
                // and the finally block still releases the program.
                slProgram = InputDevice.GetProgramByIndex(slGraph, slDevice, _index);

                var countStream = slProgram.GetCountStream();
                for (uint i = 0; i < countStream; ++i)
                {
                    SLGraphInstanceLib.SLStream slStream = null;
                    try
                    {
                        slStream = slProgram.GetStreamByIndex(i);
                        var pid = slStream.GetStreamPID();
                        bool use = false;
                        string language = null;
                        // Matches only by PID, unlike CheckStreams, which also compares the type,
                        // and takes the first entry with that PID. A live stream with no entry is
                        // set unused and keeps its language.
                        foreach (KeyValuePair<ProgramStream, bool> current in _streams)
                        {
                            if (current.Key.PID == pid)
                            {
                                use = current.Value;
                                language = current.Key.Language;
                                break;
                            }
                        }
                        slStream.SetUsed(use ? (byte)1 : (byte)0);
                        // An empty or null saved language leaves the stream's current language
                        // unchanged.
                        if (!string.IsNullOrEmpty(language))
                            slStream.SetLang(language);
                    }
                    finally
                    {
                        if (slStream != null)
                            if (System.Runtime.InteropServices.Marshal.IsComObject(slStream)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slStream);
                    }
                }

                foreach (TitleEngine titleEngine in _titleEngines)
                {
                    titleEngine.LoadComponents(slGraph, slSDTEEnum, slHDTEEnum, slMPEG2Enum, slAVCEnum, slProgram);
                }
                foreach (Encoder encoder in _encoders)
                {
                    encoder.LoadComponents(slGraph, slMPEG2Enum, slAVCEnum, slProgram);
                }
                foreach (OutputProgram outputProgram in _outputPrograms)
                {
                    outputProgram.LoadComponents(slGraph, slProgram);
                }
            }
            finally
            {
                if (slProgram != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slProgram)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slProgram);
            }
        }

        /// <summary>
        /// Same as LoadComponents, plus splicers, which attach after the title engines and before
        /// the encoders.
        /// </summary>
        internal void LoadComponents2(
            SLGraphInstanceLib.ISLGraph slGraph,
            SLGraphInstanceLib.SLEnumTitleEngine slSDTEEnum,
            SLGraphInstanceLib.SLEnumTitleEngine slHDTEEnum,
            SLGraphInstanceLib.SLEnumEncoder slMPEG2Enum,
            SLGraphInstanceLib.SLEnumEncoder slAVCEnum,
            SLGraphInstanceLib.SLEnumSplicer slSplicerEnum,
            SLGraphServiceLib.ISLInputDevice slDevice)
        {
            SLGraphInstanceLib.SLProgram slProgram = null;
            try
            {
                slProgram = InputDevice.GetProgramByIndex(slGraph, slDevice, _index);

                var countStream = slProgram.GetCountStream();
                for (uint i = 0; i < countStream; ++i)
                {
                    SLGraphInstanceLib.SLStream slStream = null;
                    try
                    {
                        slStream = slProgram.GetStreamByIndex(i);
                        var pid = slStream.GetStreamPID();
                        bool use = false;
                        string language = null;
                        foreach (KeyValuePair<ProgramStream, bool> current in _streams)
                        {
                            if (current.Key.PID == pid)
                            {
                                use = current.Value;
                                language = current.Key.Language;
                                break;
                            }
                        }
                        slStream.SetUsed(use ? (byte)1 : (byte)0);
                        if (!string.IsNullOrEmpty(language))
                            slStream.SetLang(language);
                    }
                    finally
                    {
                        if (slStream != null)
                            if (System.Runtime.InteropServices.Marshal.IsComObject(slStream)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slStream);
                    }
                }

                foreach (TitleEngine titleEngine in _titleEngines)
                {
                    titleEngine.LoadComponents(slGraph, slSDTEEnum, slHDTEEnum, slMPEG2Enum, slAVCEnum, slProgram);
                }
                // The graph is cast to ISLGraph2 for the splicers; the result is null when the
                // graph does not expose it and is passed on as is.
                var slGraph2 = slGraph as SLGraphInstanceLib.ISLGraph2;
                foreach (Splicer splicer in _splicers)
                {
                    splicer.LoadComponents(slGraph2, slSplicerEnum, slProgram);
                }
                foreach (Encoder encoder in _encoders)
                {
                    encoder.LoadComponents(slGraph, slMPEG2Enum, slAVCEnum, slProgram);
                }
                foreach (OutputProgram outputProgram in _outputPrograms)
                {
                    outputProgram.LoadComponents(slGraph, slProgram);
                }
            }
            finally
            {
                if (slProgram != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(slProgram)) System.Runtime.InteropServices.Marshal.ReleaseComObject(slProgram);
            }
        }

        /// <summary>
        /// Drops this program's output programs that belong to the given device, then asks each
        /// component to do the same. The device's own list is not touched here.
        /// </summary>
        internal void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            // Matches are collected first because removing from _outputPrograms while enumerating
            // it would throw InvalidOperationException.
            List<OutputProgram> opForRemove = new List<OutputProgram>();
            foreach (OutputProgram op in _outputPrograms)
            {
                if (op.OutputDevice == outputDevice)
                    opForRemove.Add(op);
            }
            foreach (OutputProgram op in opForRemove)
            {
                _outputPrograms.Remove(op);
            }
            foreach (TitleEngine titleEngine in _titleEngines)
            {
                titleEngine.RemoveOutputProgramsLocal(outputDevice);
            }
            foreach (Encoder encoder in _encoders)
            {
                encoder.RemoveOutputProgramsLocal(outputDevice);
            }
            foreach (Splicer splicer in _splicers)
            {
                splicer.RemoveOutputProgramsLocal(outputDevice);
            }
        }

        /// <summary>
        /// Detaches every output program of this program, and of each component, from its output
        /// device's list. _outputPrograms itself keeps its entries.
        /// </summary>
        internal void RemoveOutputProgramsLocal()
        {
            foreach (OutputProgram op in _outputPrograms)
            {
                op.OutputDevice.OutputPrograms.Remove(op);
            }
            foreach (TitleEngine titleEngine in _titleEngines)
            {
                titleEngine.RemoveOutputProgramsLocal();
            }
            foreach (Encoder encoder in _encoders)
            {
                encoder.RemoveOutputProgramsLocal();
            }
            foreach (Splicer splicer in _splicers)
            {
                splicer.RemoveOutputProgramsLocal();
            }
        }
    }
}
