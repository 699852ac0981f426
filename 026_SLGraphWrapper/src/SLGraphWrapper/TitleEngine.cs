/*
 * Wraps one title engine of an input program: its SD or HD type, raw Settings XML, the engine
 * title engine once loaded, and the encoders and output programs fed from it. Construction tells
 * the graph of the engine by type; LoadLinks builds encoders, through their own LoadLinks, and
 * output programs from the saved element. LoadComponents binds the engine title engine first and
 * then the encoders and output programs to it. Requests edit type and settings or add and remove
 * encoders and output programs, and Save writes the structure LoadLinks reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using SLGraphInstanceLib;
using SLGraphServiceLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// A title engine (graphics) on an input program, with the encoders and output programs fed
    /// from it. Saved as TitleEngine (Id, Type = SD or HD) with its Settings, Encoder and
    /// OutputDevice children; a request gives the Settings as its Configuration attribute.
    /// </summary>
    class TitleEngine
    {
        private readonly Graph _graph;
        private readonly string _id;
        /// <summary>
        /// Chooses which enumerator LoadComponents takes a title engine from; SetConfiguration can
        /// change it.
        /// </summary>
        private SLTitleEngineType _type;
        /// <summary>
        /// Concatenated Settings elements or null, kept as raw text.
        /// </summary>
        private string _configuration;
        /// <summary>The engine's title engine, once a running graph has taken one.</summary>
        private SLTitleEngine _slTitleEngine;
        private readonly List<Encoder> _encoders = new List<Encoder>();
        private readonly List<OutputProgram> _outputPrograms = new List<OutputProgram>();

        /// <summary>
        /// A new title engine always gets a fresh GUID.
        /// </summary>
        public TitleEngine(Graph graph, SLTitleEngineType type, string configuration)
            : this(graph, Guid.NewGuid().ToString(), type, configuration)
        {
        }

        /// <summary>
        /// Id is required; Type gives HD only when it is exactly "HD", and any other value or a
        /// missing Type gives SD.
        /// </summary>
        public TitleEngine(Graph graph, XmlNode xmlTitleEngine)
            : this(graph, XmlHelper.GetAttributeByName(xmlTitleEngine, "Id").Value,
                  (XmlHelper.GetAttributeByName(xmlTitleEngine, "Type") != null) && (XmlHelper.GetAttributeByName(xmlTitleEngine, "Type").Value == "HD") ? SLTitleEngineType.SL_TitleEngine_HD : SLTitleEngineType.SL_TitleEngine_SD,
                  XmlHelper.GetAttributeByName(xmlTitleEngine, "Configuration")?.Value ?? XmlHelper.GetChildsXml(xmlTitleEngine, "Settings"))
        {
        }

        private TitleEngine(Graph graph, string id, SLTitleEngineType type, string configuration)
        {
            _graph = graph;
            _id = id;
            _type = type;
            _configuration = configuration;
            // The graph is told of each title engine by its type at construction, for loaded and
            // new ones alike.
            if (type == SLTitleEngineType.SL_TitleEngine_HD)
                graph.AddHDTitleEngine();
            else
                graph.AddSDTitleEngine();
        }

        public string Id { get { return _id; } }

        /// <summary>
        /// GetConfiguration, SetConfiguration (Type, Configuration), GetStatistics (of the engine's
        /// title engine, while the graph runs), Add/RemoveEncoder and Add/RemoveOutputProgram.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
            XmlAttribute attrRequest = (xmlRequest != null) ? XmlHelper.GetAttributeByName(xmlRequest, "Request") : null;
            if (attrRequest == null)
                return false;
            XmlAttribute attr;
            switch (attrRequest.Value)
            {
                case "GetConfiguration":
                    XmlHelper.AppendAttribute(xmlResult, "Type", _type == SLTitleEngineType.SL_TitleEngine_HD ? "HD" : "SD");
                    // Unlike the splicer, the settings come back as one Configuration attribute,
                    // empty when null.
                    XmlHelper.AppendAttribute(xmlResult, "Configuration", _configuration ?? string.Empty);
                    return true;
                case "SetConfiguration":
                    attr = XmlHelper.GetAttributeByName(xmlRequest, "Type");
                    if (attr != null)
                        _type = (attr.Value == "HD") ? SLTitleEngineType.SL_TitleEngine_HD : SLTitleEngineType.SL_TitleEngine_SD;
                    attr = XmlHelper.GetAttributeByName(xmlRequest, "Configuration");
                    if (attr != null)
                        _configuration = attr.Value;
                    return true;
                case "GetStatistics":
                    // The lambda reads _slTitleEngine when called, so it is null until
                    // LoadComponents has run.
                    return Utils.GetStatistics(_graph.GraphName, slGraph => _slTitleEngine, false, "Title engine " + _id, xmlResult);
                case "AddEncoder":
                    {
                        // createNew true gives the encoder a fresh id, and the request is its
                        // configuration source.
                        Encoder encoder = new Encoder(_graph, xmlRequest, true);
                        _encoders.Add(encoder);
                        // The new id is returned in an Encoder child of the result.
                        XmlHelper.AppendAttribute(xmlResult.AppendChild(xmlDocRes.CreateElement("Encoder")), "Id", encoder.Id);
                        return true;
                    }
                case "RemoveEncoder":
                    {
                        attr = XmlHelper.GetAttributeByName(xmlRequest, "Encoder");
                        Encoder encoder = (attr != null) ? GetEncoder(attr.Value) : null;
                        if (encoder == null)
                            return false;
                        // The encoder's output programs are removed from their devices before the
                        // encoder is dropped, so no device keeps a program whose owner is gone.
                        encoder.RemoveOutputProgramsLocal();
                        _encoders.Remove(encoder);
                        return true;
                    }
                case "AddOutputProgram":
                    return OutputProgram.Add(_graph, _outputPrograms, xmlRequest, xmlResult);
                case "RemoveOutputProgram":
                    return OutputProgram.Remove(_graph, _outputPrograms, xmlRequest);
            }
            return false;
        }

        public bool ContainsEncoder(Encoder encoder)
        {
            return _encoders.Contains(encoder);
        }

        public bool ContainsOutputProgram(OutputProgram outputProgram)
        {
            return _outputPrograms.Contains(outputProgram);
        }

        public Encoder GetEncoder(string id)
        {
            foreach (Encoder encoder in _encoders)
            {
                // Case-insensitive; the first match wins and null means none.
                if (string.Compare(encoder.Id, id, true) == 0)
                    return encoder;
            }
            return null;
        }

        public IEnumerator<Encoder> GetEncodersEnumerator()
        {
            return _encoders.GetEnumerator();
        }

        public IEnumerator<OutputProgram> GetOutputProgramsEnumerator()
        {
            return _outputPrograms.GetEnumerator();
        }

        public void LoadLinks(XmlNode xmlTitleEngine)
        {
            foreach (XmlNode xmlObj in xmlTitleEngine.ChildNodes)
            {
                if (xmlObj.NodeType != XmlNodeType.Element)
                    continue;
                if (xmlObj.Name == "Encoder")
                {
                    // createNew false keeps the saved encoder Id; the encoder then reads its own
                    // children.
                    Encoder encoder = new Encoder(_graph, xmlObj, false);
                    encoder.LoadLinks(xmlObj);
                    _encoders.Add(encoder);
                }
                else if (xmlObj.Name == "OutputDevice")
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(xmlObj, "Id");
                    OutputDevice outputDevice = (attr != null) ? _graph.GetOutputDevice(attr.Value) : null;
                    // An OutputDevice child naming an unknown device is dropped.
                    if (outputDevice != null)
                    {
                        OutputProgram outputProgram = new OutputProgram(outputDevice, xmlObj);
                        _outputPrograms.Add(outputProgram);
                        outputDevice.OutputPrograms.Add(outputProgram);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a free engine title engine of this type, configures it, attaches it to the
        /// program and then binds its encoders and output programs to it.
        /// </summary>
        public void LoadComponents(ISLGraph slGraph, SLEnumTitleEngine slSDTEEnum, SLEnumTitleEngine slHDTEEnum, SLEnumEncoder slMPEG2Enum, SLEnumEncoder slAVCEnum, SLProgram slProgram)
        {
            SLTitleEngine slTitleEngine;
            uint fetched;
            (_type == SLTitleEngineType.SL_TitleEngine_HD ? slHDTEEnum : slSDTEEnum).Next(1, out slTitleEngine, out fetched);
            // Thrown when the chosen enumerator has no title engine left.
            if (slTitleEngine == null)
                throw new Exception("There is no required title engine");
            if (_configuration != null)
                (slTitleEngine as ISLConfig).Set(_configuration);
            // The title engine is attached and stored before encoders and output programs bind,
            // since both take it as their parent.
            slProgram.AddTitleEngine(slTitleEngine);
            _slTitleEngine = slTitleEngine;
            foreach (Encoder encoder in _encoders)
                encoder.LoadComponents(slGraph, slMPEG2Enum, slAVCEnum, slTitleEngine);
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.LoadComponents(slGraph, slTitleEngine);
        }

        public void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            // Only local lists change, here and in every encoder; the device's own list is left to
            // the caller.
            _outputPrograms.RemoveAll(outputProgram => outputProgram.OutputDevice == outputDevice);
            foreach (Encoder encoder in _encoders)
                encoder.RemoveOutputProgramsLocal(outputDevice);
        }

        public void RemoveOutputProgramsLocal()
        {
            // Removes this engine's and its encoders' programs from their devices while keeping
            // them in the local lists.
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.OutputDevice.OutputPrograms.Remove(outputProgram);
            foreach (Encoder encoder in _encoders)
                encoder.RemoveOutputProgramsLocal();
        }

        public bool Save(XmlDocument xmlDoc, XmlNode xmlInputProgram)
        {
            XmlNode xmlTitleEngine = xmlInputProgram.AppendChild(xmlDoc.CreateElement("TitleEngine"));
            XmlHelper.AppendAttribute(xmlTitleEngine, "Id", _id);
            XmlHelper.AppendAttribute(xmlTitleEngine, "Type", _type == SLTitleEngineType.SL_TitleEngine_HD ? "HD" : "SD");
            XmlDocument xmlSettings = new XmlDocument();
            // A null configuration gives an empty Root, so no Settings are written.
            xmlSettings.LoadXml("<Root>" + _configuration + "</Root>");
            XmlHelper.CopyNode(xmlDoc, xmlTitleEngine, xmlSettings.DocumentElement);
            foreach (Encoder encoder in _encoders)
                encoder.Save(xmlDoc, xmlTitleEngine);
            // Encoders are written before output programs; LoadLinks accepts the children in any
            // order.
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.SaveConfiguration(xmlDoc, xmlTitleEngine);
            return true;
        }
    }
}
