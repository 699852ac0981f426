/*
 * Client-side COM proxy for one input program of an input device in a graph. The constructor reads
 * the program's id, name, number, streams and attached title engines, encoders, splicers and
 * output programs from an XML node into local lists. Each public operation checks its arguments,
 * builds an XML request and sends it through the shared scheduler together with `_xmlObjString`,
 * which names this program to the server. Local lists change only after the scheduler reports
 * success. Results are HRESULT-style ints (0 on success). The internal *Local, uninitialize and
 * update methods keep the tree of attached components consistent when streams or the program
 * number change.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml;
using System.Text;

using SLGraphClient.Configurators;

namespace SLGraphClient
{
    /// <summary>
    /// Registered for COM with a fixed GUID and ProgId. ClassInterfaceType.None exposes no
    /// generated class interface, so COM clients reach the object only through the interfaces
    /// listed on the class.
    /// </summary>
    [Guid("05482C1E-A3D5-4865-97F8-4277903E1E5B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SLGraphClient.SLGInputProgram")]
    public class SLGInputProgram : ISLGInputProgram, ISLGInputProgram2, ISLGInputProgram3, ISLGSupportErrorInfo, ISLGComponent
    {
        /// <summary>
        /// Taken from the device's graph. Every request in this class goes through this one
        /// scheduler, which also fills `_errorInfo` and turns error codes into text.
        /// </summary>
        private SLGScheduler        _scheduler;
        /// <summary>
        /// Serialized XML naming this program by id, device id, graph name and server name. It is
        /// passed as the target of every ProcessRequest call, so it must be built before any
        /// request is sent; UpdateObjectString rebuilds it.
        /// </summary>
        private string              _xmlObjString;
        /// <summary>
        /// Kept when the XML node has no name attribute.
        /// </summary>
        private string              _name       = "Program";
        private string              _id;
        private SLGInputDevice      _device;
        private uint                _index      = 0;
        /// <summary>
        /// True when the number attribute parsed as an unsigned integer, or after a successful
        /// SetConfiguration. SetUninitialized and CheckStreams clear it. The public IsInitialized
        /// property also requires at least one used stream.
        /// </summary>
        private bool                _isInitialized;
        /// <summary>
        /// Child collections owned by this program. The public enumerators hand out live
        /// List&lt;T&gt; enumerators, so changing a list while a caller is enumerating it makes
        /// that caller's next MoveNext throw.
        /// </summary>
        private List<SLGTitleEngine>_titleEngines = new List<SLGTitleEngine>();
        private List<SLGEncoder>    _encoders = new List<SLGEncoder>();
        private List<SLGSplicer>    _splicers = new List<SLGSplicer>();
        private List<SLGOutputProgram> _outputPrograms = new List<SLGOutputProgram>();
        /// <summary>
        /// CheckStreams may replace this list with a new instance, so an enumerator taken earlier
        /// keeps walking the old list.
        /// </summary>
        private List<SLGStream>     _streams  = new List<SLGStream>();
        /// <summary>
        /// Cached text for BriefInfo. It is refreshed by UpdateBriefInfo whenever the name or
        /// number changes.
        /// </summary>
        private string              _briefInfo;
        /// <summary>
        /// Cleared at the start of each request method and filled by the scheduler on failure.
        /// GetLastErrorInfo reads it.
        /// </summary>
        private ErrorInfo           _errorInfo = new ErrorInfo();


        /// <summary>
        /// Builds the proxy from the server's description of the program. The graph's scheduler is
        /// shared by this program and every child component created here.
        /// </summary>
        internal SLGInputProgram(SLGInputDevice device, XmlNode xmlInputProgram)
        {
            _device = device;
            _scheduler = device.Graph.Scheduler;
            // Unlike the name, the id attribute is read with no null check, so the node is
            // expected to carry it.
            _id = XmlHelper.GetAttributeByName(xmlInputProgram, XmlTags.Id).Value;

            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlInputProgram, XmlTags.Name);
            if (attr != null)
                _name = attr.Value;

            // A program whose number attribute is missing or not an unsigned integer starts out
            // uninitialized.
            _isInitialized = XmlHelper.GetUIntAttribute(xmlInputProgram, XmlTags.Number, out _index);
            
            // Only element children are considered; text and comment nodes are skipped. Names are
            // compared case-insensitively (the third argument of string.Compare is ignoreCase),
            // and elements with any other name are ignored. Output programs are read from elements
            // named by XmlTags.OutputDevice.
            foreach (XmlNode xmlElement in xmlInputProgram.ChildNodes)
            {
                if (xmlElement.NodeType != XmlNodeType.Element)
                    continue;

                if (string.Compare(xmlElement.Name, XmlTags.Stream, true) == 0)
                    _streams.Add(new SLGStream(xmlElement));

                else if (string.Compare(xmlElement.Name, XmlTags.TitleEngine, true) == 0)
                    _titleEngines.Add(new SLGTitleEngine(device.Graph, xmlElement, this));

                else if (string.Compare(xmlElement.Name, XmlTags.Encoder, true) == 0)
                    _encoders.Add(new SLGEncoder(device.Graph, xmlElement, this));

                else if (string.Compare(xmlElement.Name, XmlTags.OutputDevice, true) == 0)
                    _outputPrograms.Add(new SLGOutputProgram(device.Graph, xmlElement, this));

                else if (string.Compare(xmlElement.Name, XmlTags.Splicer, true) == 0)
                    _splicers.Add(new SLGSplicer(device.Graph, xmlElement, this));
            }

            // Runs after all fields are set, because both the brief info and the object string
            // read them. Only this program's own string is built here (non-recursive).
            UpdateBriefInfo();
            UpdateObjectString(false);
        }

        /// <summary>
        /// Rebuilds the identifying XML string from the current id, device and graph. With
        /// bRecursive set, every title engine, encoder, splicer and output program is asked to
        /// rebuild its string as well. Output programs have only a parameterless version.
        /// </summary>
        internal void UpdateObjectString(bool bRecursive)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlInputProgram = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.InputProgram));

            XmlHelper.AppendAttribute(xmlInputProgram, XmlTags.Id,          _id);
            XmlHelper.AppendAttribute(xmlInputProgram, XmlTags.InputDevice, _device.Id);
            XmlHelper.AppendAttribute(xmlInputProgram, XmlTags.Graph,       _device.Graph.Name);
            XmlHelper.AppendAttribute(xmlInputProgram, XmlTags.Server,      _device.Graph.Server.Name);

            _xmlObjString = XmlHelper.WriteToString(xmlDoc);

            if (bRecursive)
            {
                foreach (SLGTitleEngine engine in _titleEngines)
                    engine.UpdateObjectString(true);

                foreach (SLGEncoder encoder in _encoders)
                    encoder.UpdateObjectString(true);

                foreach (SLGSplicer splicer in _splicers)
                    splicer.UpdateObjectString(true);

                foreach (SLGOutputProgram output in _outputPrograms)
                    output.UpdateObjectString();
            }
        }

        /// <summary>
        /// Example: name "News" and index 5 give "Name: News\nNumber: 5".
        /// </summary>
        private void UpdateBriefInfo()
        {
            _briefInfo = "Name: " + _name
                       + '\n' + "Number: " + _index.ToString();
        }


        // ISLGInputProgram
        internal string         Id              { get { return _id; } }
        public SLGInputDevice   Device          { get { return _device; } }
        public string           Name            { get { return _name; } }
        public uint             Index           { get { return _index; } }
        /// <summary>
        /// A program counts as initialized only if the flag is set and at least one stream is
        /// marked as used. A configured program with no used streams, or with an empty stream list,
        /// reports false.
        /// </summary>
        public bool             IsInitialized   
        { 
            get 
            {
                if (_isInitialized == false)
                    return false;

                foreach (SLGStream stream in _streams)
                    if (stream.UsageFlag == true)
                        return true;

                return false;
            } 
        }

        public string BriefInfo { get { return _briefInfo; } }

        public IEnumerator<SLGStream> GetStreamsEnumerator()
        {
            return _streams.GetEnumerator();
        }

        public IEnumerator<SLGTitleEngine> GetTitleEnginesEnumerator()
        {
            return _titleEngines.GetEnumerator();
        }

        public IEnumerator<SLGEncoder> GetEncodersEnumerator()
        {
            return _encoders.GetEnumerator();
        }

        public IEnumerator<SLGSplicer> GetSplicersEnumerator()
        {
            return _splicers.GetEnumerator();
        }

        public IEnumerator<SLGOutputProgram> GetOutputProgramsEnumerator()
        {
            return _outputPrograms.GetEnumerator();
        }

        /// <summary>
        /// Example: name "News" and index 5 give "News, 5". A null or empty name gives just "5".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(_name))
                return _index.ToString();
            else
                return _name + ", " + _index.ToString();
        }


        // ISLGInputProgram2
        public int GetStreamsEnumerator(out System.Collections.IEnumerator streamEnum) { streamEnum = _streams.GetEnumerator(); return 0; }

        /// <summary>
        /// Legacy form of configuring the program. It sets the name and number, and marks as used
        /// the streams whose PIDs appear in pids with a true flag at the same position. Name must
        /// be non-empty, and pids and usageFlags must be non-null parallel arrays of equal,
        /// non-zero length. A violation returns -2147024809 before anything is sent.
        /// </summary>
        public int SetConfiguration(string name, uint index, uint[] pids, bool[] usageFlags)
        {
            try
            {
                _errorInfo.Clear();

                if (string.IsNullOrEmpty(name) || pids == null || usageFlags == null 
                 || pids.Length < 1 || pids.Length != usageFlags.Length)
                    return -2147024809; //The parameter is incorrect

                // Looks up the graph's program for the requested index, not the current one. A
                // number with no matching program on this device is rejected.
                SLGProgram inputProgram = _device.Graph.GetInputProgram(_device, index);
                if (inputProgram == null)
                    return -2147024809; //The parameter is incorrect

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.SetConfiguration);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Name     , name);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Number   , index.ToString());
                
                // When the program was never initialized, or the number changes, the local streams
                // describe the wrong program. In that case the request lists the streams of the
                // graph program for the new index instead.
                bool bNumberChanged = _isInitialized == false || _index != index;

                IEnumerator<SLGStream> streams;
                if (bNumberChanged == true)
                    streams = inputProgram.GetStreamsEnumerator();
                else
                    streams = _streams.GetEnumerator();

                streams.Reset();
                while (streams.MoveNext())
                {
                    bool bUsageFlag = false;
                    // Each stream's use flag comes from the first equal PID in pids. PIDs in pids
                    // with no matching stream are ignored, and streams missing from pids are sent
                    // as unused. Example: streams 100, 101, 102 with pids [101, 100] and flags
                    // [true, false] send Use 0, 1, 0.
                    for (int i = 0; i < pids.Length; ++i)
                    {
                        if (pids[i] == streams.Current.PID)
                        {
                            bUsageFlag = usageFlags[i];
                            break;
                        }
                    }

                    XmlNode xmlStream = xmlRequest.AppendChild(xmlDoc.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.PID, streams.Current.PID.ToString());
                    // The type attribute is written only when the stream has a major type.
                    if (streams.Current.MajorType != null)
                        XmlHelper.AppendAttribute(xmlStream, XmlTags.Type, streams.Current.MajorType);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Use, bUsageFlag == true ? "1" : "0");
                }
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                string xmlRes;
                // When the scheduler reports failure, local state is left untouched and the method
                // falls through to the failure code.
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == true)
                {
                    // Name and index are stored before SetUninitialized. That call rebuilds
                    // `_streams` from the new graph program with every flag off, so the flag loop
                    // below must run after it or the new flags would be lost.
                    _name = name;
                    _index = index;

                    // If index was changed then clear all TEs, ENCs, OUTPs
                    if (bNumberChanged == true)
                        SetUninitialized(inputProgram);                 

                    // Modify usageflag
                    foreach (SLGStream localStream in _streams)
                    {
                        // Uses the same PID matching as the request, so local streams end up with
                        // exactly the flags that were sent. Streams not listed in pids become
                        // unused.
                        bool bUsageFlag = false;
                        for (int i = 0; i < pids.Length; ++i)
                        {
                            if (pids[i] == localStream.PID)
                            {
                                bUsageFlag = true;
                                localStream.UsageFlag = usageFlags[i];
                                break;
                            }
                        }
                        if (bUsageFlag == false) localStream.UsageFlag = false;
                    }

                    // Runs after the usage flags are final, so every output program below this one
                    // updates its streams from the new selection.
                    UpdateOutputStreams();

                    // Marked initialized only after streams and outputs are updated.
                    _isInitialized = true;
                    UpdateBriefInfo();

                    return 0;
                }
            }
            catch { }

            // Reached when the scheduler rejects the request or when any exception is swallowed by
            // the catch above.
            return -2147467259;
        }

        /// <summary>
        /// Asks the server for current stream details. Each Stream element under the response's
        /// Result is matched to a local stream by PID, and that stream's name, scrambled, running
        /// and service-type values are copied, but only where the attributes are present.
        /// Substreams are then loaded, and Info is rebuilt from the Param children.
        /// </summary>
        public int UpdateStreamsInfo()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlHelper.AppendAttribute(xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request)), XmlTags.Request, XmlTags.GetStreamsInfo);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                xmlDoc = new XmlDocument(); 
                xmlDoc.LoadXml(xmlRes);
                
                XmlNode xmlResult = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                if (xmlResult == null)
                    return -2147467259; //Unspecified Error

                // Info is blanked for every local stream first. A stream the response does not
                // mention ends with empty Info while its other fields keep their earlier values.
                foreach (SLGStream localStream in _streams)
                    localStream.Info = "";

                uint uiPID;
                foreach (XmlNode xmlStream in xmlResult.ChildNodes)
                {
                    // Skips anything that is not a Stream element or whose PID attribute is not an
                    // unsigned integer.
                    if (xmlStream.NodeType != XmlNodeType.Element 
                     || string.Compare(xmlStream.Name, XmlTags.Stream, true) != 0 
                     || XmlHelper.GetUIntAttribute(xmlStream, XmlTags.PID, out uiPID) == false)
                        continue;

                    foreach (SLGStream localStream in _streams)
                    {
                        if (localStream.PID != uiPID)
                            continue;

                        XmlAttribute attrName = XmlHelper.GetAttributeByName(xmlStream, XmlTags.Name);
                        if (attrName != null) localStream.Name = attrName.Value;

                        // The same variable receives each integer attribute in turn. A field is
                        // assigned only when its attribute parsed.
                        int intValue = 0;
                        if (XmlHelper.GetIntAttribute(xmlStream, XmlTags.IsScrambled, out intValue) == true)
                            localStream.IsScrambled = intValue;

                        if (XmlHelper.GetIntAttribute(xmlStream, XmlTags.IsRunning, out intValue) == true)
                            localStream.IsRunning = intValue;

                        if (XmlHelper.GetIntAttribute(xmlStream, XmlTags.ServiceType, out intValue) == true)
                            localStream.ServiceType = intValue;

                        localStream.LoadSubstreams(xmlStream);

                        foreach (XmlNode xmlParam in xmlStream.ChildNodes)
                        {
                            if (xmlParam.NodeType != XmlNodeType.Element
                             || string.Compare(xmlParam.Name, XmlTags.Param, true) != 0)
                                continue;

                            // Each Param adds "name: value; ". For example, two params give
                            // "Bitrate: 4000; Format: 1080i; ". If either attribute is missing,
                            // the expression throws before the += completes; only that Param is
                            // skipped and Info keeps what it had.
                            try 
                            {
                                localStream.Info += XmlHelper.GetAttributeByName(xmlParam, XmlTags.Name).Value + ": " 
                                                 + XmlHelper.GetAttributeByName(xmlParam, XmlTags.Value).Value + "; ";
                            }
                            catch {}
                        }
                        // Only the first local stream with the PID is updated.
                        break;
                    }
                }
                return 0;
            }
            catch {}

            return -2147467259; //Unspecified Error
        }

        public int GetTitleEnginesEnumerator(out System.Collections.IEnumerator teEnum) { teEnum = _titleEngines.GetEnumerator(); return 0; }

        /// <summary>
        /// Creates a title engine on the server. On success it returns a local proxy, built with
        /// the id from the Result/TitleEngine element of the response, and adds it to this program.
        /// The out parameter stays null on every failure path.
        /// </summary>
        public int AddTitleEngine(SLGTitleEngineType type, string configuration, out SLGTitleEngine titleEngine)
        {
            titleEngine = null;
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.AddTitleEngine);
                // Any type other than SD is sent as HD.
                if (type == SLGTitleEngineType.SD)
                    XmlHelper.AppendAttribute(xmlRequest, XmlTags.Type, XmlTags.SD);
                else
                    XmlHelper.AppendAttribute(xmlRequest, XmlTags.Type, XmlTags.HD);

                // The caller's configuration is translated against the server's title engine
                // configuration. The translated (neutral) string is both sent and stored in the
                // new proxy.
                string neutralConfig = ComponentConfigurator.TranslateToNeutral(_device.Graph.Server.TitleEngineConfiguration, configuration);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Configuration, neutralConfig);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                xmlDoc = new XmlDocument(); 
                xmlDoc.LoadXml(xmlRes);
                
                XmlNode xmlResult = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                if (xmlResult == null)
                    return -2147467259; //Unspecified Error
                
                XmlNode xmlTitleEngine = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.TitleEngine);
                if (xmlTitleEngine == null)
                    return -2147467259; //Unspecified Error

                // Created and added to `_titleEngines` only after the response has been parsed, so
                // a malformed response leaves the list unchanged.
                string id = XmlHelper.GetAttributeByName(xmlTitleEngine, XmlTags.Id).Value;

                titleEngine = new SLGTitleEngine(_device.Graph, id, type, neutralConfig);
                _titleEngines.Add(titleEngine);

                return 0;
            }
            catch {}

            return -2147467259; //Unspecified Error
        }

        /// <summary>
        /// Removes a title engine that belongs to this program (checked with Contains). A null or
        /// foreign engine returns -2147467259, not the invalid-argument code. After the server
        /// agrees, the engine's own output programs are removed locally before the engine leaves
        /// the list.
        /// </summary>
        public int RemoveTitleEngine(SLGTitleEngine titleEngine)
        {
            try
            {
                _errorInfo.Clear();

                if (titleEngine == null || _titleEngines.Contains(titleEngine) == false)
                    return -2147467259;

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.RemoveTitleEngine);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.TitleEngine, titleEngine.Id);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                titleEngine.RemoveOutputProgramsLocal();

                _titleEngines.Remove(titleEngine);
                return 0;
            }
            catch {}
            return -2147467259; //Unspecified Error
        }

        public int GetEncodersEnumerator(out System.Collections.IEnumerator encoderEnum) { encoderEnum = _encoders.GetEnumerator(); return 0; }

        /// <summary>
        /// Creates an encoder with separate video and audio settings. A null video or audio type
        /// returns the invalid-pointer code (-2147467261). A preset, when given, must belong to the
        /// same encoder type as its stream, or the invalid-argument code is returned.
        /// </summary>
        public int AddEncoder(SLGEncoderType videoType, SLGEncoderPreset videoPreset, string videoConfig, 
            SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfig, out SLGEncoder encoder)
        {
            encoder = null;
            try
            {
                _errorInfo.Clear();

                if (videoType == null || audioType == null)
                    return -2147467261; //Invalid pointer

                if ((videoPreset != null && videoType != videoPreset.EncoderType)
                 || (audioPreset != null && audioType != audioPreset.EncoderType))
                    return -2147024809; //The parameter is incorrect

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.AddEncoder);
                // The encoder writes the whole configuration into the request. The config strings
                // are sent and stored as given, with no neutral translation as in AddTitleEngine.
                SLGEncoder.saveConfigToXml(xmlRequest, videoType, videoPreset, videoConfig, audioType, audioPreset, audioConfig);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                xmlDoc = new XmlDocument(); 
                xmlDoc.LoadXml(xmlRes);

                // The new id comes from the first Encoder element under the response's root,
                // whatever that root's name is. If there is none, the attribute lookup throws and
                // the catch turns it into the failure code.
                XmlNode xmlResult = XmlHelper.GetFirtsElementByName(xmlDoc.DocumentElement.ChildNodes, XmlTags.Encoder);
                string id = XmlHelper.GetAttributeByName(xmlResult, XmlTags.Id).Value;

                encoder = new SLGEncoder(_device.Graph, id, videoType, videoPreset, videoConfig, audioType, audioPreset, audioConfig);
                _encoders.Add(encoder);

                return 0;
            }
            catch {}

            return -2147467259; //Unspecified Error
        }

        /// <summary>
        /// Same flow as RemoveTitleEngine: an ownership check, then the server request, then local
        /// removal of the encoder's output programs, and only then removal from `_encoders`.
        /// </summary>
        public int RemoveEncoder(SLGEncoder encoder)
        {
            try
            {
                _errorInfo.Clear();

                if (encoder == null || _encoders.Contains(encoder) == false)
                    return -2147467259;

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.RemoveEncoder);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Encoder, encoder.Id);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                encoder.RemoveOutputProgramsLocal();

                _encoders.Remove(encoder);
                return 0;
            }
            catch {}
            return -2147467259; //Unspecified Error
        }

        public int GetSplicersEnumerator(out System.Collections.IEnumerator splicerEnum) { splicerEnum = _splicers.GetEnumerator(); return 0; }

        /// <summary>
        /// Creates a splicer. The configuration string is sent and stored unchanged. The id is read
        /// as in AddEncoder, from the first Splicer element under the response root.
        /// </summary>
        public int AddSplicer(string configuration, out SLGSplicer splicer)
        {
            splicer = null;
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.AddSplicer);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Configuration, configuration);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                xmlDoc = new XmlDocument(); 
                xmlDoc.LoadXml(xmlRes);

                XmlNode xmlResult = XmlHelper.GetFirtsElementByName(xmlDoc.DocumentElement.ChildNodes, XmlTags.Splicer);
                string id = XmlHelper.GetAttributeByName(xmlResult, XmlTags.Id).Value;

                splicer = new SLGSplicer(_device.Graph, id, configuration);
                _splicers.Add(splicer);

                return 0;
            }
            catch {}

            return -2147467259; //Unspecified Error
        }

        /// <summary>
        /// Same flow as RemoveEncoder, applied to splicers.
        /// </summary>
        public int RemoveSplicer(SLGSplicer splicer)
        {
            try
            {
                _errorInfo.Clear();

                if (splicer == null || _splicers.Contains(splicer) == false)
                    return -2147467259;

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.RemoveSplicer);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Splicer, splicer.Id);

                string xmlRes = string.Empty;
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == false)
                    return -2147467259; //Unspecified Error

                splicer.RemoveOutputProgramsLocal();

                _splicers.Remove(splicer);
                return 0;
            }
            catch {}
            return -2147467259; //Unspecified Error
        }

        /// <summary>
        /// Same as AddOutputProgram, but it also sends and stores a separate PCR PID. The device
        /// lookup rejects an index that already has a program on that device: GetProgamByIndex
        /// returning 0 counts as found.
        /// </summary>
        public int AddOutputProgram2(SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name, string provider,
                                     uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program)
        { 
            program = null;
            try
            {
                _errorInfo.Clear();

                if (device == null || string.IsNullOrEmpty(name) || inputPIDs == null || outputPIDs == null 
                 || inputPIDs.Length < 1 || inputPIDs.Length != outputPIDs.Length || device.GetProgamByIndex(index, out program) == 0)
                    return -2147024809; //The parameter is incorrect

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request      , XmlTags.AddOutputProgram);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Number, index.ToString());
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.PID   , pid.ToString());
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.PIDPCR   , pidPCR.ToString());
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Name     , name);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.OutputDevice, device.Id);

                // inputPIDs and outputPIDs are parallel arrays. For example, [100, 101] and [200,
                // 201] produce two Stream elements, Id=100 PID=200 and Id=101 PID=201.
                for (int i = 0; i < inputPIDs.Length; ++i)
                {
                    XmlNode xmlStream = xmlRequest.AppendChild(xmlDoc.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Id, inputPIDs[i].ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.PID, outputPIDs[i].ToString());
                }
                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == true)
                {
                    xmlDoc = new XmlDocument(); 
                    xmlDoc.LoadXml(xmlRes);
                    
                    // Here the new id is the Id attribute on the Result element itself, not on a
                    // child element as for encoders and splicers.
                    XmlNode xmlResult = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                    if (xmlResult == null)
                        return -2147467259; //Unspecified Error
                    
                    string id = XmlHelper.GetAttributeByName(xmlResult, XmlTags.Id).Value;

                    // The provider goes only into the local object; the request carries no
                    // provider attribute.
                    SLGOutputProgram program2 = new SLGOutputProgram(_scheduler, device, id, index, pid,pidPCR, name, provider, this, inputPIDs, outputPIDs);
                    _outputPrograms.Add(program2);
                    program = program2;

                    return 0;
                }
            }
            catch {}

            return -2147467259;
        }

        public int GetOutputProgramsEnumerator(out System.Collections.IEnumerator progEnum) { progEnum = _outputPrograms.GetEnumerator(); return 0; }

        /// <summary>
        /// Finds an output program of this input program by output device and number. Device ids
        /// are compared case-insensitively and the first match is returned. A null device or no
        /// match returns -2147467259 with a null out value.
        /// </summary>
        public int GetOutputProgram(SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram)
        {
            outputProgram = null;

            if (device == null)
                return -2147467259;

            foreach (SLGOutputProgram outputProg in _outputPrograms)
            {
                if (string.Compare(outputProg.Device.Id, device.Id, true) == 0 && outputProg.Index == index)
                {
                    outputProgram = outputProg;
                    return 0;
                }
            }

            return -2147467259;
        }

        /// <summary>
        /// Adds an output program on the given device that maps input PIDs to output PIDs.
        /// Validation and the request match AddOutputProgram2, except that there is no PCR PID. The
        /// new object is added to `_outputPrograms` only after the response yields an id.
        /// </summary>
        public int AddOutputProgram(SLGOutputDevice device, uint index, uint pid, string name, string provider,
                                    uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program)
        { 
            program = null;
            try
            {
                _errorInfo.Clear();

                if (device == null || string.IsNullOrEmpty(name) || inputPIDs == null || outputPIDs == null 
                 || inputPIDs.Length < 1 || inputPIDs.Length != outputPIDs.Length || device.GetProgamByIndex(index, out program) == 0)
                    return -2147024809; //The parameter is incorrect

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request      , XmlTags.AddOutputProgram);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Number, index.ToString());
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.PID   , pid.ToString());
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Name     , name);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.OutputDevice, device.Id);

                for (int i = 0; i < inputPIDs.Length; ++i)
                {
                    XmlNode xmlStream = xmlRequest.AppendChild(xmlDoc.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Id, inputPIDs[i].ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.PID, outputPIDs[i].ToString());
                }
                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == true)
                {
                    xmlDoc = new XmlDocument(); 
                    xmlDoc.LoadXml(xmlRes);
                    
                    XmlNode xmlResult = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                    if (xmlResult == null)
                        return -2147467259; //Unspecified Error
                    
                    string id = XmlHelper.GetAttributeByName(xmlResult, XmlTags.Id).Value;

                    SLGOutputProgram program2 = new SLGOutputProgram(_scheduler, device, id, index, pid, name, provider, this, inputPIDs, outputPIDs);
                    _outputPrograms.Add(program2);
                    program = program2;

                    return 0;
                }
            }
            catch {}

            return -2147467259;
        }

        /// <summary>
        /// The server identifies the output program by its number and its output device's id. On
        /// success it is removed both from its device's list and from this program's list.
        /// </summary>
        public int RemoveOutputProgram(SLGOutputProgram outputProgram)
        { 
            try
            {
                _errorInfo.Clear();

                if (outputProgram == null)
                    return -2147467259;

                if (_outputPrograms.Contains(outputProgram) == false)
                    return -2147467259;

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request      , XmlTags.RemoveOutputProgram);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Number, outputProgram.Index.ToString());
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.OutputDevice, outputProgram.Device.Id);

                string xmlRes = "";
                string xmlRep = XmlHelper.WriteToString(xmlDoc);

                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == true)
                {
                    outputProgram.Device.OutputPrograms.Remove(outputProgram);
                    _outputPrograms.Remove(outputProgram);

                    return 0;
                }
            }
            catch {}

            return -2147467259;
        }

        // ISLGSupportErrorInfo
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            // description is the scheduler's text for the stored code. The return value is 1 when
            // no error is recorded (code 0) and 0 when there is one.
            code = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details = _errorInfo.details;
            return _errorInfo.code == 0 ? 1 : 0;
        }
        /// <summary>
        /// Statistics are not provided: always a null string and -2147467259.
        /// </summary>
        public int GetStatistics(out string statistics) { statistics = null; return -2147467259; }
        
        
        // ISLGInputProgram3
        public int SetConfiguration(SLGInputProgramSettings settings)
        {
            // Newer form of configuring the program. The name, number and complete stream list,
            // including each stream's usage flag and language, come from the settings object. A
            // null settings object throws here and ends in the failure code.
            try
            {
                _errorInfo.Clear();

                if (string.IsNullOrEmpty(settings.Name))
                    return -2147024809; //The parameter is incorrect

                SLGProgram inputProgram = _device.Graph.GetInputProgram(_device, settings.Index);
                if (inputProgram == null)
                    return -2147024809; //The parameter is incorrect

                XmlDocument xmlDoc = new XmlDocument(); 
                XmlNode     xmlRequest = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Request, XmlTags.SetConfiguration);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Name, settings.Name);
                XmlHelper.AppendAttribute(xmlRequest, XmlTags.Number, settings.Index.ToString());
                
                // This enumerator is used twice: once to build the request, and again after
                // success to copy the streams. The Reset at each use rewinds it.
                IEnumerator<SLGStream> streams = settings.GetStreamsEnumerator();
                streams.Reset();
                while (streams.MoveNext())
                {
                    XmlNode xmlStream = xmlRequest.AppendChild(xmlDoc.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.PID, streams.Current.PID.ToString());
                    if (streams.Current.MajorType != null)
                        XmlHelper.AppendAttribute(xmlStream, XmlTags.Type, streams.Current.MajorType);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Use, streams.Current.UsageFlag == true ? "1" : "0");
                    if (string.IsNullOrEmpty(streams.Current.Language) == false)
                        XmlHelper.AppendAttribute(xmlStream, XmlTags.Language, streams.Current.Language);
                }
                string xmlRep = XmlHelper.WriteToString(xmlDoc);
                
                string xmlRes;
                if (_scheduler.ProcessRequest(_xmlObjString, xmlRep, out xmlRes, _errorInfo) == true)
                {
                    // If index of input program wa changed then clear all programs
                    if (_index != settings.Index)
                        SetUninitialized(inputProgram);

                    _name = settings.Name;
                    _index = settings.Index;
                    
                    streams.Reset();
                    // Local streams become copies of the settings streams, so later changes to the
                    // settings object do not reach this program.
                    _streams.Clear();
                    while (streams.MoveNext())
                    {
                        _streams.Add(new SLGStream(streams.Current));
                    }
                    
                    UpdateOutputStreams();

                    _isInitialized = true;
                    UpdateBriefInfo();

                    return 0;
                }
            }
            catch {}

            return -2147467259; //Unspecified Error
        }

        /// <summary>
        /// The Local methods change only the local lists, without a server request. They let other
        /// components keep this program in step after changes made elsewhere. Adding does not check
        /// for duplicates.
        /// </summary>
        internal bool AddTitleEngineLocal(SLGTitleEngine titleEngine)
        {
            _titleEngines.Add(titleEngine);

            return true;
        }

        /// <summary>
        /// Matches by Id with ordinal string equality. Removing inside the foreach is safe only
        /// because the method returns immediately, before the enumerator's next MoveNext.
        /// </summary>
        internal bool RemoveTitleEngineLocal(SLGTitleEngine titleEngine)
        {
            foreach (SLGTitleEngine local in _titleEngines)
            {
                if (local.Id == titleEngine.Id)
                {
                    _titleEngines.Remove(local);
                    return true;
                }
            }
            return false;
        }

        internal bool AddEncoderLocal(SLGEncoder encoder)
        {
            _encoders.Add(encoder);

            return true;
        }

        internal bool RemoveEncoderLocal(SLGEncoder encoder)
        {
            foreach (SLGEncoder local in _encoders)
            {
                if (local.Id == encoder.Id)
                {
                    _encoders.Remove(local);
                    return true;
                }
            }
            return false;
        }

        internal bool AddOutputProgramLocal(SLGOutputProgram outputProgram)
        {
            _outputPrograms.Add(outputProgram);

            return true;
        }

        /// <summary>
        /// Matches by number and device id with ordinal ==, whereas GetOutputProgram compares
        /// device ids case-insensitively. Returns right after removal, as in
        /// RemoveTitleEngineLocal.
        /// </summary>
        internal bool RemoveOutputProgramLocal(SLGOutputProgram outputProgram)
        {
            foreach (SLGOutputProgram local in _outputPrograms)
            {
                if (local.Index == outputProgram.Index && local.Device.Id == outputProgram.Device.Id)
                {
                    _outputPrograms.Remove(local);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches are collected first and removed afterwards, because removing from
        /// `_outputPrograms` while enumerating it would throw. Devices are compared by reference.
        /// Every child component is then told to drop its outputs on the same device.
        /// </summary>
        internal void RemoveOutputProgramsLocal(SLGOutputDevice outputDevice)
        {
            List<SLGOutputProgram> temp = new List<SLGOutputProgram>();
            foreach (SLGOutputProgram output in _outputPrograms)
            {
                if (output.Device == outputDevice)
                    temp.Add(output);
            }
            foreach (SLGOutputProgram output in temp)
            {
                _outputPrograms.Remove(output);
            }
            
            foreach (SLGTitleEngine te in _titleEngines)
                te.RemoveOutputProgramsLocal(outputDevice);
            foreach (SLGEncoder encoder in _encoders)
                encoder.RemoveOutputProgramsLocal(outputDevice);
            foreach (SLGSplicer splicer in _splicers)
                splicer.RemoveOutputProgramsLocal(outputDevice);
        }

        /// <summary>
        /// Takes each of this program's output programs off its device's list, but leaves them in
        /// `_outputPrograms`. Then it has every child component do the same for its outputs.
        /// </summary>
        internal void RemoveOutputProgramsLocal()
        {
            foreach (SLGOutputProgram output in _outputPrograms)
                output.Device.OutputPrograms.Remove(output);

            foreach (SLGTitleEngine te in _titleEngines)
                te.RemoveOutputProgramsLocal();
            foreach (SLGEncoder encoder in _encoders)
                encoder.RemoveOutputProgramsLocal();
            foreach (SLGSplicer splicer in _splicers)
                splicer.RemoveOutputProgramsLocal();
        }

        /// <summary>
        /// Reconciles local streams with the graph's current program at `_index`. A local stream is
        /// kept, with its usage flag, when PID and major type both match. New streams are added as
        /// unused, and unused streams that vanished are dropped. Example: local 100 (used) and 101,
        /// graph now 100 and 102, gives [100 used, 102 new].
        /// </summary>
        internal void CheckStreams()
        {
            SLGProgram inputProgram = _device.Graph.GetInputProgram(_device, _index);
            if (_isInitialized == true && inputProgram != null)
            {
                IEnumerator<SLGStream> streams = inputProgram.GetStreamsEnumerator();
                streams.Reset();
                List<SLGStream> newStreams = new List<SLGStream>();
                while (streams.MoveNext())
                {
                    bool bFound = false;
                    foreach (SLGStream localStream in _streams)
                    {
                        // The existing local object is reused, so the Contains check below finds
                        // it in newStreams.
                        if (localStream.PID == streams.Current.PID && localStream.MajorType == streams.Current.MajorType)
                        {
                            bFound = true;
                            newStreams.Add(localStream);
                            break;
                        }
                    }
                    
                    if (bFound == false)
                        newStreams.Add(new SLGStream(streams.Current.Id, streams.Current.PID, streams.Current.MajorType, 
                                                    streams.Current.Language, false, streams.Current.Name, 
                                                    streams.Current.IsScrambled, streams.Current.ServiceType, streams.Current.IsRunning));
                }

                foreach (SLGStream localStream in _streams)
                {
                    // If any used stream no longer exists, the selection is void. The program
                    // becomes uninitialized, all flags are cleared and every downstream output is
                    // uninitialized. Example: local 100 used, graph now 101 and 102.
                    if (localStream.UsageFlag == true && newStreams.Contains(localStream) == false)
                    {
                        _isInitialized = false;
                        foreach(SLGStream _localStream in newStreams)
                            _localStream.UsageFlag = false;

                        _streams = newStreams;

                        SetOutputUninitialized();

                        return;
                    }
                }

                _streams = newStreams;
            }
            else
                SetUninitialized(inputProgram);
        }

        /// <summary>
        /// Resets to the unconfigured state. Streams become copies of the given program's streams
        /// with the usage flag false (the fifth constructor argument), or an empty list for a null
        /// program. Every downstream output program is then marked uninitialized.
        /// </summary>
        internal void SetUninitialized(SLGProgram program)
        {
            _isInitialized = false;
            
            _streams.Clear();
            if (program != null)
            {
                IEnumerator<SLGStream> streams = program.GetStreamsEnumerator();
                streams.Reset();
                while (streams.MoveNext())
                {
                    _streams.Add(new SLGStream(streams.Current.Id, streams.Current.PID, streams.Current.MajorType, 
                                                    streams.Current.Language, false, streams.Current.Name, 
                                                    streams.Current.IsScrambled, streams.Current.ServiceType, streams.Current.IsRunning));
                }
            }
            
            SetOutputUninitialized();
        }

        /// <summary>
        /// Visits each output program that can depend on this input program: its own, those of its
        /// encoders and splicers, those of its title engines, and those of encoders attached to its
        /// title engines. UpdateOutputStreams walks the same tree, so the two must stay in step.
        /// </summary>
        internal void SetOutputUninitialized()
        {
            foreach (SLGOutputProgram output in _outputPrograms)
            {
                output.SetUninitialized();
            }
            foreach (SLGEncoder encoder in _encoders)
            {
                IEnumerator<SLGOutputProgram> outputs = encoder.GetOutputProgramsEnumerator();
                outputs.Reset();
                while (outputs.MoveNext())
                {
                    outputs.Current.SetUninitialized();
                }
            }
            foreach(SLGSplicer splicer in _splicers)
            {
                IEnumerator<SLGOutputProgram> outputs = splicer.GetOutputProgramsEnumerator();
                outputs.Reset();
                while (outputs.MoveNext())
                {
                    outputs.Current.SetUninitialized();
                }
            }
            foreach (SLGTitleEngine te in _titleEngines)
            {
                IEnumerator<SLGOutputProgram> outputs = te.GetOutputProgramsEnumerator();
                outputs.Reset();
                while (outputs.MoveNext())
                {
                    outputs.Current.SetUninitialized();
                }

                IEnumerator<SLGEncoder> encoders = te.GetEncodersEnumerator();
                encoders.Reset();
                while (encoders.MoveNext())
                {
                    outputs = encoders.Current.GetOutputProgramsEnumerator();
                    outputs.Reset();
                    while (outputs.MoveNext())
                    {
                        outputs.Current.SetUninitialized();
                    }
                }
            }
        }

        /// <summary>
        /// Same traversal as SetOutputUninitialized. Each output program reached is asked to
        /// refresh its streams from this input program.
        /// </summary>
        internal void UpdateOutputStreams()
        {
            foreach (SLGOutputProgram output in _outputPrograms)
            {
                output.UpdateStreams(this);
            }
            foreach (SLGEncoder encoder in _encoders)
            {
                IEnumerator<SLGOutputProgram> outputs = encoder.GetOutputProgramsEnumerator();
                outputs.Reset();
                while (outputs.MoveNext())
                {
                    outputs.Current.UpdateStreams(this);
                }
            }
            foreach(SLGSplicer splicer in _splicers)
            {
                IEnumerator<SLGOutputProgram> outputs = splicer.GetOutputProgramsEnumerator();
                outputs.Reset();
                while (outputs.MoveNext())
                {
                    outputs.Current.UpdateStreams(this);
                }
            }
            foreach(SLGTitleEngine te in _titleEngines)
            {
                IEnumerator<SLGOutputProgram> outputs = te.GetOutputProgramsEnumerator();
                outputs.Reset();
                while (outputs.MoveNext())
                {
                    outputs.Current.UpdateStreams(this);
                }
                
                IEnumerator<SLGEncoder> encoders = te.GetEncodersEnumerator();
                encoders.Reset();
                while (encoders.MoveNext())
                {
                    outputs = encoders.Current.GetOutputProgramsEnumerator();
                    outputs.Reset();
                    while (outputs.MoveNext())
                    {
                        outputs.Current.UpdateStreams(this);
                    }
                }
            }
        }

        /// <summary>
        /// Membership checks used by other components; List&lt;T&gt;.Contains relies on the element
        /// type's Equals.
        /// </summary>
        internal bool ContainsTitleEngine(SLGTitleEngine titleEngine) { return _titleEngines.Contains(titleEngine); }
        internal bool ContainsEncoder(SLGEncoder encoder) { return _encoders.Contains(encoder); }
        internal bool ContainsSplicer(SLGSplicer splicer) { return _splicers.Contains(splicer); }
        internal bool ContainsOutputProgram(SLGOutputProgram outputProgram) { return _outputPrograms.Contains(outputProgram); }
    }
}
