using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using SLGraphInstanceLib;
using SLGraphServiceLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// A splicer on an input program and the output programs fed from it. Saved as Splicer (Id,
    /// Configuration) with OutputDevice children.
    /// </summary>
    class Splicer
    {
        private readonly Graph _graph;
        private readonly string _id;
        private readonly string _configuration;
        private readonly List<OutputProgram> _outputPrograms = new List<OutputProgram>();

        /// <summary>
        /// createNew gives a new id (an AddSplicer request); otherwise the saved Id is kept.
        /// </summary>
        public Splicer(Graph graph, XmlNode xmlSplicer, bool createNew)
        {
            _graph = graph;
            _id = createNew ? Guid.NewGuid().ToString() : XmlHelper.GetAttributeByName(xmlSplicer, "Id").Value;
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlSplicer, "Configuration");
            if (attr != null)
                _configuration = attr.Value;
            graph.AddSplicer();
        }

        public string Id { get { return _id; } }

        public bool ContainsOutputPrograms(OutputProgram outputProgram)
        {
            return _outputPrograms.Contains(outputProgram);
        }

        public IEnumerator<OutputProgram> GetOutputProgramsEnumerator()
        {
            return _outputPrograms.GetEnumerator();
        }

        public void LoadLinks(XmlNode xmlSplicer)
        {
            foreach (XmlNode xmlObj in xmlSplicer.ChildNodes)
            {
                if ((xmlObj.NodeType != XmlNodeType.Element) || (xmlObj.Name != "OutputDevice"))
                    continue;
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

        /// <summary>
        /// Takes a free engine splicer, configures it, attaches it to the program and binds the
        /// output programs to it.
        /// </summary>
        public void LoadComponents(ISLGraph2 slGraph, SLEnumSplicer slSplicerEnum, SLProgram slProgram)
        {
            SLSplicer slSplicer;
            uint fetched;
            slSplicerEnum.Next(1, out slSplicer, out fetched);
            if (slSplicer == null)
                throw new Exception("There is no required splicer");
            try
            {
                if (_configuration != null)
                    (slSplicer as ISLConfig).Set(_configuration);
                slProgram.AddSplicer(slSplicer);
                foreach (OutputProgram outputProgram in _outputPrograms)
                    outputProgram.LoadComponents(slGraph, slSplicer);
            }
            finally
            {
                if (Marshal.IsComObject(slSplicer))
                    Marshal.ReleaseComObject(slSplicer);
            }
        }

        public void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            _outputPrograms.RemoveAll(outputProgram => outputProgram.OutputDevice == outputDevice);
        }

        public void RemoveOutputProgramsLocal()
        {
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.OutputDevice.OutputPrograms.Remove(outputProgram);
        }

        public bool Save(XmlDocument xmlDoc, XmlNode xmlInputProgram)
        {
            XmlNode xmlSplicer = xmlInputProgram.AppendChild(xmlDoc.CreateElement("Splicer"));
            XmlHelper.AppendAttribute(xmlSplicer, "Id", _id);
            if (_configuration != null)
                XmlHelper.AppendAttribute(xmlSplicer, "Configuration", _configuration);
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.SaveConfiguration(xmlDoc, xmlSplicer);
            return true;
        }
    }
}
