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
    /// from it. Saved as TitleEngine (Id, Type = SD or HD, Configuration) with Encoder and
    /// OutputDevice children.
    /// </summary>
    class TitleEngine
    {
        private readonly Graph _graph;
        private readonly string _id;
        private readonly SLTitleEngineType _type;
        private readonly string _configuration;
        private readonly List<Encoder> _encoders = new List<Encoder>();
        private readonly List<OutputProgram> _outputPrograms = new List<OutputProgram>();

        public TitleEngine(Graph graph, SLTitleEngineType type, string configuration)
            : this(graph, Guid.NewGuid().ToString(), type, configuration)
        {
        }

        public TitleEngine(Graph graph, XmlNode xmlTitleEngine)
            : this(graph, XmlHelper.GetAttributeByName(xmlTitleEngine, "Id").Value,
                  (XmlHelper.GetAttributeByName(xmlTitleEngine, "Type") != null) && (XmlHelper.GetAttributeByName(xmlTitleEngine, "Type").Value == "HD") ? SLTitleEngineType.SL_TitleEngine_HD : SLTitleEngineType.SL_TitleEngine_SD,
                  XmlHelper.GetAttributeByName(xmlTitleEngine, "Configuration")?.Value)
        {
        }

        private TitleEngine(Graph graph, string id, SLTitleEngineType type, string configuration)
        {
            _graph = graph;
            _id = id;
            _type = type;
            _configuration = configuration;
            if (type == SLTitleEngineType.SL_TitleEngine_HD)
                graph.AddHDTitleEngine();
            else
                graph.AddSDTitleEngine();
        }

        public string Id { get { return _id; } }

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
                    Encoder encoder = new Encoder(_graph, xmlObj, false);
                    encoder.LoadLinks(xmlObj);
                    _encoders.Add(encoder);
                }
                else if (xmlObj.Name == "OutputDevice")
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(xmlObj, "Id");
                    OutputDevice outputDevice = (attr != null) ? _graph.GetOutputDevice(attr.Value) : null;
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
            if (slTitleEngine == null)
                throw new Exception("There is no required title engine");
            try
            {
                if (_configuration != null)
                    (slTitleEngine as ISLConfig).Set(_configuration);
                slProgram.AddTitleEngine(slTitleEngine);
                foreach (Encoder encoder in _encoders)
                    encoder.LoadComponents(slGraph, slMPEG2Enum, slAVCEnum, slTitleEngine);
                foreach (OutputProgram outputProgram in _outputPrograms)
                    outputProgram.LoadComponents(slGraph, slTitleEngine);
            }
            finally
            {
                if (Marshal.IsComObject(slTitleEngine))
                    Marshal.ReleaseComObject(slTitleEngine);
            }
        }

        public void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            _outputPrograms.RemoveAll(outputProgram => outputProgram.OutputDevice == outputDevice);
            foreach (Encoder encoder in _encoders)
                encoder.RemoveOutputProgramsLocal(outputDevice);
        }

        public void RemoveOutputProgramsLocal()
        {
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
            if (_configuration != null)
                XmlHelper.AppendAttribute(xmlTitleEngine, "Configuration", _configuration);
            foreach (Encoder encoder in _encoders)
                encoder.Save(xmlDoc, xmlTitleEngine);
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.SaveConfiguration(xmlDoc, xmlTitleEngine);
            return true;
        }
    }
}
