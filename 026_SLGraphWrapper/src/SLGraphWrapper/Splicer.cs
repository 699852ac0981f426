/*
 * Wraps one splicer of an input program: its raw Settings XML, the engine splicer it is bound to
 * once loaded, and the output programs fed from it. The constructor takes the settings, LoadLinks
 * then builds output programs from the saved element once output devices exist, and LoadComponents
 * later binds everything to the engine. Requests edit the settings and add or remove output
 * programs; Save writes the settings back as Settings children followed by each output program.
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
    /// A splicer on an input program and the output programs fed from it. Saved as Splicer (Id)
    /// with its Settings and OutputDevice children; a request gives the Settings as its
    /// Configuration attribute.
    /// </summary>
    class Splicer
    {
        private readonly Graph _graph;
        private readonly string _id;
        /// <summary>
        /// Concatenated Settings elements, or null when none were given; wrapped in a Root element
        /// whenever it is parsed.
        /// </summary>
        private string _configuration;
        /// <summary>The engine's splicer, once a running graph has taken one.</summary>
        private SLSplicer _slSplicer;
        private readonly List<OutputProgram> _outputPrograms = new List<OutputProgram>();

        /// <summary>
        /// createNew gives a new id (an AddSplicer request); otherwise the saved Id is kept.
        /// </summary>
        public Splicer(Graph graph, XmlNode xmlSplicer, bool createNew)
        {
            _graph = graph;
            // A saved element must carry Id; without it the .Value access throws.
            _id = createNew ? Guid.NewGuid().ToString() : XmlHelper.GetAttributeByName(xmlSplicer, "Id").Value;
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlSplicer, "Configuration");
            // A Configuration attribute takes precedence over Settings children.
            _configuration = (attr != null) ? attr.Value : XmlHelper.GetChildsXml(xmlSplicer, "Settings");
            // Called for every splicer built, whether loaded or new.
            graph.AddSplicer();
        }

        public string Id { get { return _id; } }

        /// <summary>
        /// GetConfiguration (the Settings), SetConfiguration (Configuration), GetStatistics (of the
        /// engine's splicer, while the graph runs) and Add/RemoveOutputProgram.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
            XmlAttribute attrRequest = (xmlRequest != null) ? XmlHelper.GetAttributeByName(xmlRequest, "Request") : null;
            if (attrRequest == null)
                return false;
            switch (attrRequest.Value)
            {
                case "GetConfiguration":
                    XmlDocument xmlSettings = new XmlDocument();
                    // A null configuration becomes an empty Root with no children; text that is
                    // not well-formed XML makes LoadXml throw.
                    xmlSettings.LoadXml("<Root>" + _configuration + "</Root>");
                    // The Settings elements end up as children of the result element.
                    XmlHelper.CopyNode(xmlDocRes, xmlResult, xmlSettings.DocumentElement);
                    return true;
                case "SetConfiguration":
                    XmlAttribute attr = XmlHelper.GetAttributeByName(xmlRequest, "Configuration");
                    // Stored as given; it is first parsed on the next GetConfiguration, Save or
                    // LoadComponents.
                    if (attr != null)
                        _configuration = attr.Value;
                    return true;
                case "GetStatistics":
                    // The lambda reads _slSplicer when called, so it is null before LoadComponents
                    // has run.
                    return Utils.GetStatistics(_graph.GraphName, slGraph => _slSplicer, false, "Splicer " + _id, xmlResult);
                case "AddOutputProgram":
                    return OutputProgram.Add(_graph, _outputPrograms, xmlRequest, xmlResult);
                case "RemoveOutputProgram":
                    return OutputProgram.Remove(_graph, _outputPrograms, xmlRequest);
            }
            return false;
        }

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
                // Settings and other children are skipped here; the constructor already read them.
                if ((xmlObj.NodeType != XmlNodeType.Element) || (xmlObj.Name != "OutputDevice"))
                    continue;
                XmlAttribute attr = XmlHelper.GetAttributeByName(xmlObj, "Id");
                OutputDevice outputDevice = (attr != null) ? _graph.GetOutputDevice(attr.Value) : null;
                // Children naming an unknown device are dropped, so the devices must be loaded
                // first.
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
            // Each call consumes the next splicer from an enumerator the caller shares across
            // splicers.
            slSplicerEnum.Next(1, out slSplicer, out fetched);
            if (slSplicer == null)
                throw new Exception("There is no required splicer");
            if (_configuration != null)
                (slSplicer as ISLConfig).Set(_configuration);
            // The splicer is attached and stored before the output programs bind, and is passed to
            // them as the parent they cast to ISLProgram.
            slProgram.AddSplicer(slSplicer);
            _slSplicer = slSplicer;
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.LoadComponents(slGraph, slSplicer);
        }

        public void RemoveOutputProgramsLocal(OutputDevice outputDevice)
        {
            // Only this splicer's list changes; the device's list is left to the caller.
            _outputPrograms.RemoveAll(outputProgram => outputProgram.OutputDevice == outputDevice);
        }

        public void RemoveOutputProgramsLocal()
        {
            // The reverse of the overload above: removes the programs from their devices but keeps
            // them in this splicer's list.
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.OutputDevice.OutputPrograms.Remove(outputProgram);
        }

        public bool Save(XmlDocument xmlDoc, XmlNode xmlInputProgram)
        {
            XmlNode xmlSplicer = xmlInputProgram.AppendChild(xmlDoc.CreateElement("Splicer"));
            XmlHelper.AppendAttribute(xmlSplicer, "Id", _id);
            XmlDocument xmlSettings = new XmlDocument();
            xmlSettings.LoadXml("<Root>" + _configuration + "</Root>");
            XmlHelper.CopyNode(xmlDoc, xmlSplicer, xmlSettings.DocumentElement);
            foreach (OutputProgram outputProgram in _outputPrograms)
                outputProgram.SaveConfiguration(xmlDoc, xmlSplicer);
            return true;
        }
    }
}
