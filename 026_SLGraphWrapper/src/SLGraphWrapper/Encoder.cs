/*
 * Keeps one encoder entry of a graph: its video and audio encoder types, optional presets,
 * settings XML and the output programs it feeds. It is built from an Encoder XML element and
 * written back in the same layout by Save. ProcessRequest serves configuration, statistics and
 * output-program requests under one lock. LoadComponents binds the entry to a free native encoder
 * of the matching type in a live graph and remembers that encoder's class ID so GetStatistics can
 * find it again. It then configures the encoder and hands it to the parent and to each output
 * program.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SLGraphServiceLib;
using SLGraphInstanceLib;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace SLGraphWrapper
{
    class Encoder
    {
        /// <summary>
        /// Serializes ProcessRequest and Save against each other; LoadLinks, LoadComponents and the
        /// RemoveOutputProgramsLocal methods do not take it.
        /// </summary>
        private readonly object _configurationLock = new object();
        private readonly Graph _graph;
        private EncoderPreset _videoEncoderPreset;
        private EncoderPreset _audioEncoderPreset;
        /// <summary>
        /// Holds the content of the Settings element as a string fragment that may contain several
        /// sibling elements, so readers wrap it in a Root element before parsing it and skip it
        /// when it is null.
        /// </summary>
        private string _videoEncoderConfiguration;
        private string _audioEncoderConfiguration;
        private string _id;
        private EncoderType _videoEncoderType;
        private EncoderType _audioEncoderType;
        /// <summary>
        /// Stays Guid.Empty until LoadComponents picks a native encoder; GetStatistics looks that
        /// encoder up again by this class ID.
        /// </summary>
        private System.Guid _componentId = System.Guid.Empty;
        /// <summary>
        /// Add and remove requests, and LoadLinks, change this list together with the device's
        /// OutputPrograms list, while each RemoveOutputProgramsLocal overload changes only one of
        /// the two.
        /// </summary>
        private readonly List<OutputProgram> _outputPrograms = new List<OutputProgram>();

        /// <summary>
        /// Builds the encoder from an "Encoder" XML node, or with a new GUID id when createNew is
        /// set. Any failure inside the try is passed on to the caller.
        /// </summary>
        public Encoder(Graph graph, XmlNode xmlEncoder, bool createNew)
        {
            _graph = graph;
            // A new encoder gets a fresh GUID string; otherwise the element must carry an Id
            // attribute, because its Value is read directly.
            _id = createNew ? System.Guid.NewGuid().ToString() : XmlHelper.GetAttributeByName(xmlEncoder, "Id").Value;
            try
            {
                XmlNode xmlVideoEncoder = XmlHelper.GetFirtsElementByName("Video", xmlEncoder.ChildNodes);
                // The Type attribute must name a known encoder type whose data type is Video;
                // anything else throws before any graph component is added.
                _videoEncoderType = _graph.GraphManager.getEncoderTypeById(XmlHelper.GetAttributeByName(xmlVideoEncoder, "Type").Value);
                if (_videoEncoderType == null || _videoEncoderType.DataType != EncoderDataType.Video)
                {
                    throw new Exception("Unknown video encoder type.");
                }
                _videoEncoderPreset = null;
                XmlAttribute xmlVideoEncoderPresetAttr = XmlHelper.GetAttributeByName(xmlVideoEncoder, "Preset");
                // A preset is optional, but when the attribute exists its value must match one of
                // the type's presets; for example, Preset="X" throws when the type has no preset
                // X.
                if (xmlVideoEncoderPresetAttr != null)
                {
                    _videoEncoderPreset = _videoEncoderType.getPresetsById(xmlVideoEncoderPresetAttr.Value);
                    if (_videoEncoderPreset == null)
                    {
                        throw new Exception("Unknown video encoder preset.");
                    }
                }
                // Read only after the type and preset have passed their checks.
                _videoEncoderConfiguration = XmlHelper.GetChildsXml(xmlVideoEncoder, "Settings");

                // Audio is handled like video but must resolve to the Audio data type; the same
                // preset-attribute variable is reused for its Preset attribute.
                XmlNode xmlAudioEncoder = XmlHelper.GetFirtsElementByName("Audio", xmlEncoder.ChildNodes);
                _audioEncoderType = _graph.GraphManager.getEncoderTypeById(XmlHelper.GetAttributeByName(xmlAudioEncoder, "Type").Value);
                if (_audioEncoderType == null || _audioEncoderType.DataType != EncoderDataType.Audio)
                {
                    throw new Exception("Unknown audio encoder type.");
                }
                _audioEncoderPreset = null;
                xmlVideoEncoderPresetAttr = XmlHelper.GetAttributeByName(xmlAudioEncoder, "Preset");
                if (xmlVideoEncoderPresetAttr != null)
                {
                    _audioEncoderPreset = _audioEncoderType.getPresetsById(xmlVideoEncoderPresetAttr.Value);
                    if (_audioEncoderPreset == null)
                    {
                        throw new Exception("Unknown audio encoder preset.");
                    }
                }
                _audioEncoderConfiguration = XmlHelper.GetChildsXml(xmlAudioEncoder, "Settings");
                // Adds one encoder component to the graph, chosen by the exact, case-sensitive
                // video type ID, and the audio type plays no part in this choice. LoadComponents
                // maps the same IDs to native encoder types, but compares them without regard to
                // case.
                if (_videoEncoderType.Id == "MPEG2" ||
                    _videoEncoderType.Id == "SL_MPEG2")
                {
                    graph.AddMPEG2Encoder();
                }
                else
                    if (_videoEncoderType.Id == "AVC" ||
                        _videoEncoderType.Id == "SL_AVC")
                    {
                        graph.AddAVCEncoder();
                    }
                    else
                        if (_videoEncoderType.Id == "HEVC")
                        {
                            graph.AddHEVCEncoder();
                        }
                        else
                            if (_videoEncoderType.Id == "AVC_INTEL_QS")
                            {
                                graph.AddAVCIntelQSEncoder();
                            }
                            else
                                if (_videoEncoderType.Id == "MPEG2_INTEL_QS")
                                {
                                    graph.AddMPEG2IntelQSEncoder();
                                }
                                else
                                    if (_videoEncoderType.Id == "HEVC_INTEL_QS")
                                    {
                                        graph.AddHEVCIntelQSEncoder();
                                    }
                                    else
                                        if (_videoEncoderType.Id == "AVC_BC")
                                        {
                                            graph.AddAVCBCEncoder();
                                        }
                                        else
                                            if (_videoEncoderType.Id == "HEVC_NVIDIA")
                                            {
                                                graph.AddHEVCNVIDIAEncoder();
                                            }
                                            else
                                                if (_videoEncoderType.Id == "AVC_NVIDIA")
                                                {
                                                    graph.AddAVCNVIDIAEncoder();
                                                }
                                                else
                                                {
                                                    // An ID that passed the type lookup but is not
                                                    // listed here still aborts construction, so no
                                                    // Encoder object results.
                                                    throw new Exception("Unknown encoder type.");
                                                }
            }
            catch
            {
                throw;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public EncoderType VideoEncoderType
        {
            get
            {
                return _videoEncoderType;
            }
        }

        public EncoderType AudioEncoderType
        {
            get
            {
                return _audioEncoderType;
            }
        }

        /// <summary>
        /// Walks the graph's encoder enumeration one element at a time and returns the first
        /// encoder whose persisted class ID equals componentId, or null when none matches. The
        /// caller owns the returned object and must release it; each non-matching encoder is
        /// released here.
        /// </summary>
        public static SLEncoder GetEncoder(ISLGraph slGraph, System.Guid componentId)
        {
            SLEnumEncoder slEnumEncoder = slGraph.GetEnumEncoder();
            try
            {
                // Resets so the search always starts at the first encoder.
                slEnumEncoder.Reset();

                while (true)
                {
                    uint uFetched;
                    SLEncoder slEncoder;
                    slEnumEncoder.Next(1, out slEncoder, out uFetched);
                    // Next leaves slEncoder null when the enumeration is exhausted, which ends the
                    // search.
                    if (slEncoder == null)
                    {
                        break;
                    }
                    ISLPersist slPersist = slEncoder as ISLPersist;
                    // An encoder without ISLPersist, or whose class ID call throws, is passed
                    // over.
                    try
                    {
                        if (slPersist != null)
                        {
                            if (slPersist.GetClassID() == componentId)
                            {
                                return slEncoder;
                            }
                        }
                    }
                    catch
                    {
                    }
                    if (Marshal.IsComObject(slEncoder)) Marshal.ReleaseComObject(slEncoder);
                }
                return null;
            }
            finally
            {
                // Runs on every exit, including the early return of a match, so the enumerator is
                // always released.
                if (Marshal.IsComObject(slEnumEncoder)) Marshal.ReleaseComObject(slEnumEncoder);
            }
        }

        /// <summary>
        /// Takes the configuration lock, then dispatches on the Request attribute of the request
        /// document's Request element. A missing element or attribute, or an unknown request name,
        /// gives false.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            lock (_configurationLock)
            {
                XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
                if (xmlRequest == null)
                {
                    return false;
                }
                XmlAttribute xmlAttr = XmlHelper.GetAttributeByName(xmlRequest, "Request");
                if (xmlAttr == null)
                {
                    return false;
                }
                if (xmlAttr.Value == "GetConfiguration")
                {
                    return GetConfiguration(xmlResult);
                }
                else
                    if (xmlAttr.Value == "SetConfiguration")
                    {
                        return SetConfiguration(xmlRequest);
                    }
                    else
                        if (xmlAttr.Value == "GetStatistics")
                        {
                            return GetStatistics(xmlResult);
                        }
                        else
                            if (xmlAttr.Value == "AddOutputProgram")
                            {
                                return AddOutputProgram(xmlRequest, xmlDocRes, xmlResult);
                            }
                            else
                                if (xmlAttr.Value == "RemoveOutputProgram")
                                {
                                    return RemoveOutputProgram(xmlRequest, xmlDocRes, xmlResult);
                                }
                return false;
            }
        }

        /// <summary>
        /// Writes the current setup as Video and Audio children of xmlResult, in the same form that
        /// Save writes under an Encoder element.
        /// </summary>
        private bool GetConfiguration(XmlNode xmlResult)
        {
            XmlNode xmlVideo = xmlResult.AppendChild(xmlResult.OwnerDocument.CreateElement("Video"));
            XmlHelper.AppendAttribute(xmlVideo, "Type", _videoEncoderType.Id);
            if (_videoEncoderPreset != null)
            {
                XmlHelper.AppendAttribute(xmlVideo, "Preset", _videoEncoderPreset.Id);
            }
            if (_videoEncoderConfiguration != null)
            {
                XmlDocument xmlDocRoot = new XmlDocument();
                // The fragment may hold several top-level elements, so it is wrapped to parse as
                // one document; for example, "<A/><B/>" becomes "<Root><A/><B/></Root>".
                xmlDocRoot.LoadXml("<Root>" + _videoEncoderConfiguration + "</Root>");

                XmlHelper.CopyNode(xmlVideo.OwnerDocument, xmlVideo, xmlDocRoot.DocumentElement);
            }

            XmlNode xmlAudio = xmlResult.AppendChild(xmlResult.OwnerDocument.CreateElement("Audio"));
            XmlHelper.AppendAttribute(xmlAudio, "Type", _audioEncoderType.Id);
            if (_audioEncoderPreset != null)
            {
                XmlHelper.AppendAttribute(xmlAudio, "Preset", _audioEncoderPreset.Id);
            }
            if (_audioEncoderConfiguration != null)
            {
                XmlDocument xmlDocRoot = new XmlDocument();
                xmlDocRoot.LoadXml("<Root>" + _audioEncoderConfiguration + "</Root>");
                XmlHelper.CopyNode(xmlAudio.OwnerDocument, xmlAudio, xmlDocRoot.DocumentElement);
            }
            return true;
        }

        /// <summary>
        /// All types and presets are checked before any field changes, so a rejected request leaves
        /// the configuration untouched; as in the constructor, errors here propagate to the
        /// caller.
        /// </summary>
        private bool SetConfiguration(XmlNode xmlRequest)
        {
            XmlNode xmlVideoEncoder = XmlHelper.GetFirtsElementByName("Video", xmlRequest.ChildNodes);
            EncoderType videoEncoderType = _graph.GraphManager.getEncoderTypeById(XmlHelper.GetAttributeByName(xmlVideoEncoder, "Type").Value);
            if (videoEncoderType == null || videoEncoderType.DataType != EncoderDataType.Video)
            {
                throw new Exception("Unknown video encoder type.");
            }
            EncoderPreset videoEncoderPreset = null;
            XmlAttribute xmlVideoEncoderPresetAttr = XmlHelper.GetAttributeByName(xmlVideoEncoder, "Preset");
            if (xmlVideoEncoderPresetAttr != null)
            {
                videoEncoderPreset = videoEncoderType.getPresetsById(xmlVideoEncoderPresetAttr.Value);
                if (videoEncoderPreset == null)
                {
                    throw new Exception("Unknown video encoder preset.");
                }
            }

            XmlNode xmlAudioEncoder = XmlHelper.GetFirtsElementByName("Audio", xmlRequest.ChildNodes);
            EncoderType audioEncoderType = _graph.GraphManager.getEncoderTypeById(XmlHelper.GetAttributeByName(xmlAudioEncoder, "Type").Value);
            if (audioEncoderType == null || audioEncoderType.DataType != EncoderDataType.Audio)
            {
                throw new Exception("Unknown audio encoder type.");
            }
            EncoderPreset audioEncoderPreset = null;
            xmlVideoEncoderPresetAttr = XmlHelper.GetAttributeByName(xmlAudioEncoder, "Preset");
            if (xmlVideoEncoderPresetAttr != null)
            {
                audioEncoderPreset = audioEncoderType.getPresetsById(xmlVideoEncoderPresetAttr.Value);
                if (audioEncoderPreset == null)
                {
                    throw new Exception("Unknown audio encoder preset.");
                }
            }

            _videoEncoderType = videoEncoderType;
            _videoEncoderPreset = videoEncoderPreset;
            // No graph component is added or reconfigured here; the new values take effect through
            // later GetConfiguration, Save and LoadComponents calls.
            _videoEncoderConfiguration = XmlHelper.GetChildsXml(xmlVideoEncoder, "Settings");

            _audioEncoderType = audioEncoderType;
            _audioEncoderPreset = audioEncoderPreset;
            _audioEncoderConfiguration = XmlHelper.GetChildsXml(xmlAudioEncoder, "Settings");

            return true;
        }

        /// <summary>
        /// Uses a new graph manager to find the live graph by this graph's name, then finds the
        /// native encoder by the stored class ID. It stores the graph's statistics string for that
        /// encoder as a Statistics attribute, and returns false when the graph or the encoder is
        /// not found.
        /// </summary>
        private bool GetStatistics(XmlNode xmlResult)
        {
            ISLGraphMgr slGraphMgr = new SLGraphMgr();
            ISLGraph slGraph = null;
            SLEncoder slEncoder = null;
            try
            {
                object o = slGraphMgr.GetGraphByName(_graph.GraphName);
                slGraph = o as ISLGraph;
                if (slGraph == null)
                {
                    return false;
                }
                slEncoder = GetEncoder(slGraph, _componentId);
                if (slEncoder == null)
                {
                    return false;
                }
                // The statistics come from the graph object, which receives the encoder as an
                // argument.
                ISLDeviceStatistics slDeviceStatistics = slGraph as ISLDeviceStatistics;

                string result = slDeviceStatistics.GetStatistics(slEncoder);

                XmlHelper.AppendAttribute(xmlResult, "Statistics", result);

                return true;
            }
            finally
            {
                // Releases in reverse order of acquisition: the encoder, then the graph, then the
                // manager, both on success and on each early return.
                if (slEncoder != null)
                {
                    if (Marshal.IsComObject(slEncoder)) Marshal.ReleaseComObject(slEncoder);
                }
                if (slGraph != null)
                {
                    if (Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                }
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
            }
        }

        private bool AddOutputProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // The OutputDevice attribute must name a device already registered with the graph;
            // otherwise nothing changes and false is returned.
            XmlAttribute xmlOutputDeviceAttr = XmlHelper.GetAttributeByName(xmlRequest, "OutputDevice");
            if (xmlOutputDeviceAttr == null)
            {
                return false;
            }
            OutputDevice outputDevice = _graph.GetOutputDevice(xmlOutputDeviceAttr.Value);
            if (outputDevice == null)
            {
                return false;
            }
            // The program reads its own settings from the request node. It is added to the
            // device's list and to this encoder's list, and its Id is returned in xmlResult.
            OutputProgram outputProgram = new OutputProgram(outputDevice, xmlRequest);
            outputDevice.OutputPrograms.Add(outputProgram);
            _outputPrograms.Add(outputProgram);
            XmlHelper.AppendAttribute(xmlResult, "Id", outputProgram.Id);
            return true;
        }

        private bool RemoveOutputProgram(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute xmlOutputDeviceAttr = XmlHelper.GetAttributeByName(xmlRequest, "OutputDevice");
            if (xmlOutputDeviceAttr == null)
            {
                return false;
            }

            uint uiNumber = 0;
            // Number must parse as an unsigned integer and is the index handed to the device's
            // GetOutputProgramByIndex.
            if (!XmlHelper.GetUintAttribute(xmlRequest, "Number", out uiNumber))
            {
                return false;
            }

            OutputDevice outputDevice = _graph.GetOutputDevice(xmlOutputDeviceAttr.Value);
            if (outputDevice == null)
            {
                return false;
            }
            OutputProgram outputProgram = outputDevice.GetOutputProgramByIndex(uiNumber);
            if (outputProgram == null)
            {
                return false;
            }
            // Removes the program from both lists, mirroring AddOutputProgram.
            outputDevice.OutputPrograms.Remove(outputProgram);
            _outputPrograms.Remove(outputProgram);
            return true;
        }

        /// <summary>
        /// Enumerates the live list, so adding or removing programs during enumeration makes the
        /// enumerator throw on its next move.
        /// </summary>
        public IEnumerator<OutputProgram> GetOutputProgramsEnumerator()
        {
            return (IEnumerator<OutputProgram>)_outputPrograms.GetEnumerator();
        }

        public bool ContainsOutputPrograms(OutputProgram outputProgram)
        {
            return _outputPrograms.Contains(outputProgram);
        }

        /// <summary>
        /// Recreates output programs from a saved Encoder element. Each child element named
        /// OutputDevice, in any letter case, whose Id names a registered device yields one program,
        /// added to both lists. Children without an Id, or naming an unknown device, are skipped
        /// without error, so the graph's output devices must be loaded before this runs.
        /// </summary>
        public void LoadLinks(XmlNode xmlEncoder)
        {
            foreach (XmlNode item in xmlEncoder)
            {
                if (item.NodeType == XmlNodeType.Element && string.Compare(item.Name, "OutputDevice", true) == 0)
                {
                    XmlAttribute outputDeviceIdAttr = XmlHelper.GetAttributeByName(item, "Id");
                    if (outputDeviceIdAttr != null)
                    {
                        OutputDevice outputDevice = _graph.GetOutputDevice(outputDeviceIdAttr.Value);
                        if (outputDevice != null)
                        {
                            OutputProgram outputProgram = new OutputProgram(outputDevice, item);
                            _outputPrograms.Add(outputProgram);
                            outputDevice.OutputPrograms.Add(outputProgram);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the video type ID, compared without regard to case, to a native encoder type. It
        /// then takes the first encoder in the graph's enumeration that has that type and no output
        /// programs yet. It records that encoder's class ID, passes it the video settings followed
        /// by the audio settings as one string, attaches it to slParent, and lets each output
        /// program load its components against it. When no free encoder of that type exists, it
        /// throws and nothing is attached.
        /// </summary>
        public void LoadComponents(ISLGraph slGraph, SLEnumEncoder slMPEG2Enum, SLEnumEncoder slAVCEnum, object slParent)
        {
            uint uFetched;
            SLEncoder slEncoder = null;
            SLEnumEncoder slEnumEncoder = null;
            try
            {
                slEnumEncoder = slGraph.GetEnumEncoder();
                SLTypeEncoder slType;
                if (string.Compare(_videoEncoderType.Id, "MPEG2", true) == 0 ||
                    string.Compare(_videoEncoderType.Id, "SL_MPEG2", true) == 0)
                {
                    slType = SLTypeEncoder.SL_ENCODER_MPEG2;
                }
                else
                    if (string.Compare(_videoEncoderType.Id, "AVC", true) == 0 ||
                        string.Compare(_videoEncoderType.Id, "SL_AVC", true) == 0)
                    {
                        slType = SLTypeEncoder.SL_ENCODER_AVC;
                    }
                    else
                        if (string.Compare(_videoEncoderType.Id, "HEVC", true) == 0)
                        {
                            slType = SLTypeEncoder.SL_ENCODER_HEVC;
                        }
                        else
                            if (string.Compare(_videoEncoderType.Id, "AVC_INTEL_QS", true) == 0)
                            {
                                slType = SLTypeEncoder.SL_ENCODER_AVC_INTEL_QS;
                            }
                            else
                                if (string.Compare(_videoEncoderType.Id, "MPEG2_INTEL_QS", true) == 0)
                                {
                                    slType = SLTypeEncoder.SL_ENCODER_MPEG2_INTEL_QS;
                                }
                                else
                                    if (string.Compare(_videoEncoderType.Id, "HEVC_INTEL_QS", true) == 0)
                                    {
                                        slType = SLTypeEncoder.SL_ENCODER_HEVC_INTEL_QS;
                                    }
                                    else
                                        if (string.Compare(_videoEncoderType.Id, "AVC_BC", true) == 0)
                                        {
                                            slType = SLTypeEncoder.SL_ENCODER_AVC_BC;
                                        }
                                        else
                                            if (string.Compare(_videoEncoderType.Id, "HEVC_NVIDIA", true) == 0)
                                            {
                                                slType = SLTypeEncoder.SL_ENCODER_HEVC_NVIDIA_CUDA;
                                            }
                                            else
                                                if (string.Compare(_videoEncoderType.Id, "AVC_NVIDIA", true) == 0)
                                                {
                                                    slType = SLTypeEncoder.SL_ENCODER_AVC_NVIDIA_CUDA;
                                                }
                                                else
                                                {
                                                    throw new Exception("Unknown encoder type: " + _videoEncoderType.Id + ".");
                                                }


                while (true)
                {
                    slEnumEncoder.Next(1, out slEncoder, out uFetched);
                    if (slEncoder == null)
                    {
                        // Reaching the end of the enumeration means there is no free encoder of
                        // the required type; the finally block still releases the enumerator.
                        throw new Exception("There is no required encoder");
                    }
                    // IsEncoderUsed is checked first, so any encoder it reports as used is skipped
                    // whatever its type.
                    if (!IsEncoderUsed(slEncoder) && slEncoder.GetEcoderType() == slType)
                    {
                        // Stored so that GetStatistics can find this same encoder later through
                        // GetEncoder.
                        _componentId = (slEncoder as ISLPersist).GetClassID();
                        break;
                    }
                    // Each rejected encoder is released and the variable cleared, so the finally
                    // block releases only the one that was kept.
                    if (Marshal.IsComObject(slEncoder)) Marshal.ReleaseComObject(slEncoder);
                    slEncoder = null;
                }

                (slEncoder as ISLConfig).Set(_videoEncoderConfiguration + _audioEncoderConfiguration);

                // The parent may be a program or a title engine; for any other object the encoder
                // is attached to neither, but configuration and output programs still go ahead.
                SLProgram iSLProgram = slParent as SLProgram;
                if (iSLProgram != null)
                {
                    iSLProgram.AddEncoder(slEncoder);
                }
                else
                {
                    SLTitleEngine iSLTitleEngine = slParent as SLTitleEngine;
                    if (iSLTitleEngine != null)
                    {
                        iSLTitleEngine.AddEncoder(slEncoder);
                    }
                }

                foreach (OutputProgram i in _outputPrograms)
                {
                    i.LoadComponents(slGraph, slEncoder);
                }
            }
            finally
            {
                if (slEnumEncoder != null)
                {
                    if (Marshal.IsComObject(slEnumEncoder)) Marshal.ReleaseComObject(slEnumEncoder);
                }
                // The local reference is released only after the parent and every output program
                // have been given the encoder.
                if (slEncoder != null)
                {
                    if (Marshal.IsComObject(slEncoder)) Marshal.ReleaseComObject(slEncoder);
                }
            }
        }


        /// <summary>
        /// Counts an encoder as used when its output-program enumeration yields at least one item.
        /// If any call throws, the encoder also counts as used, so it is never picked.
        /// </summary>
        private bool IsEncoderUsed(SLEncoder slEncoder)
        {
            try
            {
                SLOutputProgram slOutputProgram;
                uint uFetched;
                slEncoder.GetEnumOutputProgram().Next(1, out slOutputProgram, out uFetched);
                return (slOutputProgram != null);
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Appends an Encoder element with the Id, then Video and Audio children in the layout the
        /// constructor reads, then whatever each output program saves under it, and returns true.
        /// </summary>
        public bool Save(XmlDocument xmlDoc, XmlNode xmlEncoders)
        {
            lock (_configurationLock)
            {
                XmlNode newEncoder = xmlEncoders.AppendChild(xmlDoc.CreateElement("Encoder"));
                XmlHelper.AppendAttribute(newEncoder, "Id", _id);

                XmlNode xmlVideo = newEncoder.AppendChild(newEncoder.OwnerDocument.CreateElement("Video"));
                XmlHelper.AppendAttribute(xmlVideo, "Type", _videoEncoderType.Id);
                if (_videoEncoderPreset != null)
                {
                    XmlHelper.AppendAttribute(xmlVideo, "Preset", _videoEncoderPreset.Id);
                }
                if (_videoEncoderConfiguration != null)
                {
                    XmlDocument xmlDocRoot = new XmlDocument();
                    xmlDocRoot.LoadXml("<Root>" + _videoEncoderConfiguration + "</Root>");

                    XmlHelper.CopyNode(xmlDoc, xmlVideo, xmlDocRoot.DocumentElement);
                }

                XmlNode xmlAudio = newEncoder.AppendChild(newEncoder.OwnerDocument.CreateElement("Audio"));
                XmlHelper.AppendAttribute(xmlAudio, "Type", _audioEncoderType.Id);
                if (_audioEncoderPreset != null)
                {
                    XmlHelper.AppendAttribute(xmlAudio, "Preset", _audioEncoderPreset.Id);
                }
                if (_audioEncoderConfiguration != null)
                {
                    XmlDocument xmlDocRoot = new XmlDocument();
                    xmlDocRoot.LoadXml("<Root>" + _audioEncoderConfiguration + "</Root>");
                    XmlHelper.CopyNode(xmlDoc, xmlAudio, xmlDocRoot.DocumentElement);
                }

                foreach (OutputProgram outputProgram in _outputPrograms)
                {
                    outputProgram.SaveConfiguration(xmlDoc, newEncoder);
                }

                return true;
            }
        }

        /// <summary>
        /// Gathers the matching programs first and removes them afterwards, because removing from a
        /// List while a foreach runs over it throws. Only this encoder's list changes; the device's
        /// own list is left as it is.
        /// </summary>
        public void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            List<OutputProgram> outputPrograms = new List<OutputProgram>();
            foreach (OutputProgram outputProgram in _outputPrograms)
            {
                if (outputProgram.OutputDevice == outputDevice)
                {
                    outputPrograms.Add(outputProgram);
                }
            }
            foreach (OutputProgram outputProgram in outputPrograms)
            {
                _outputPrograms.Remove(outputProgram);
            }
        }

        /// <summary>
        /// Does the reverse: each program is removed from its device's list, while this encoder's
        /// list keeps all of them.
        /// </summary>
        public void RemoveOutputProgramsLocal()
        {
            foreach (OutputProgram outputProgram in _outputPrograms)
            {
                outputProgram.OutputDevice.OutputPrograms.Remove(outputProgram);
            }
        }
    }
}
