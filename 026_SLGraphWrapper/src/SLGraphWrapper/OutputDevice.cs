/*
 * Models one output device of a graph and, for a graph built on the engine, links it to a hardware
 * render device. The XML constructor reads the device's identity and Settings. The engine
 * constructor then searches the device manager for a matching device, configures it, adds it to
 * the engine graph and stores its class id. GetOutputDevice later finds the engine's device by
 * that class id so statistics can be read. Requests change only the model's fields, and Save and
 * SaveConfiguration write them back in the attribute form the constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using SLGraphInstanceLib;
using SLGraphServiceLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// Wraps one render device of the graph, in the same way InputDevice wraps a capture device.
    /// A Check graph keeps it in the model only; a running graph adds the hardware device to the
    /// engine graph and finds it again by _componentId.
    /// </summary>
    class OutputDevice
    {
        /// <summary>
        /// Gives access to the graph's name and to the device chosen to supply clocks.
        /// </summary>
        private readonly Graph _graph;
        private readonly string _id;
        private string _displayName;
        private string _filterName;
        /// <summary>
        /// Type and subtype are kept as text that is compared with the integer value of the
        /// engine's enums in invariant culture.
        /// </summary>
        private string _type;
        private string _subtype;
        /// <summary>
        /// Inner XML of the Settings child, passed unchanged to the engine device.
        /// </summary>
        private string _configuration;
        /// <summary>
        /// Stays empty unless the engine constructor finds a matching device.
        /// </summary>
        private Guid _componentId = Guid.Empty;

        public OutputDevice(Graph graph, XmlNode xmlOutputDevice)
        {
            _graph = graph;
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlOutputDevice, "Id");
            // Without an Id, a random GUID string is used, so such a device gets a new id each
            // time it is constructed.
            _id = (attr != null) ? attr.Value : Guid.NewGuid().ToString();

            XmlAttribute attrFilterName = XmlHelper.GetAttributeByName(xmlOutputDevice, "FilterName");
            XmlAttribute attrType = XmlHelper.GetAttributeByName(xmlOutputDevice, "TypeDevice");
            // FilterName and TypeDevice are taken only as a pair; one without the other leaves
            // both null, and the engine constructor then adds no device.
            if ((attrFilterName != null) && (attrType != null))
            {
                _filterName = attrFilterName.Value;
                _type = attrType.Value;
            }
            attr = XmlHelper.GetAttributeByName(xmlOutputDevice, "SubtypeDevice");
            if (attr != null)
                _subtype = attr.Value;
            attr = XmlHelper.GetAttributeByName(xmlOutputDevice, "DisplayName");
            if (attr != null)
                _displayName = attr.Value;
            _configuration = XmlHelper.GetChildsXml(xmlOutputDevice, "Settings");
        }

        /// <summary>
        /// Finds the first hardware device with the configured filter name, type and (when given)
        /// subtype, configures it and adds it to the engine graph.
        /// </summary>
        public OutputDevice(Graph graph, ISLGraph slGraph, XmlNode xmlOutputDevice) : this(graph, xmlOutputDevice)
        {
            // Without the identity pair, no engine device is searched for or added.
            if ((_filterName == null) || (_type == null))
                return;

            // The manager, and each device wrapper, is released in a finally block whether the
            // device matched, was skipped or threw.
            ISLDeviceMgr deviceMgr = new SLDeviceMgr();
            try
            {
                int count = deviceMgr.GetCountOutputDevice();
                for (int i = 0; i < count; i++)
                {
                    SLOutputDevice slOutput = deviceMgr.GetOutputDeviceByIndex(i);
                    try
                    {
                        string filterName, displayName;
                        SLTypeDevice type;
                        slOutput.GetDeviceInfo(out filterName, out displayName, out type);
                        // Only a placeholder: when the device lacks ISLOutputDeviceEx, the subtype
                        // test below is skipped.
                        SLSubtypeDevice subtype = SLSubtypeDevice.STD_RENDER_ASI;
                        ISLOutputDeviceEx slOutputEx = slOutput as ISLOutputDeviceEx;
                        if (slOutputEx != null)
                            slOutputEx.GetSubtypeDevice(out subtype);
                        // A device is skipped unless its filter name matches exactly and its
                        // type's integer value equals _type; for example, _type "3" matches type
                        // value 3. The subtype is compared only when the device reports one and
                        // _subtype is set.
                        if ((filterName != _filterName) || (_type != ((int)type).ToString(CultureInfo.InvariantCulture)) ||
                            ((slOutputEx != null) && !string.IsNullOrEmpty(_subtype) && (_subtype != ((int)subtype).ToString(CultureInfo.InvariantCulture))))
                            continue;

                        // GetOutputDevice later searches the engine graph for this class id.
                        _componentId = (slOutput as ISLPersist).GetClassID();
                        // Settings, when present, are applied before the device joins the graph.
                        if (_configuration != null)
                            (slOutput as ISLConfig).Set(_configuration);
                        slGraph.AddOutputDevice(slOutput);

                        XmlAttribute attrClocks = XmlHelper.GetAttributeByName(xmlOutputDevice, "HasClocks");
                        // Only the exact text "True" makes this device the graph's clock owner.
                        if ((attrClocks != null) && (attrClocks.Value == "True"))
                            (slGraph as ISLClockOwner).SetOwner(slOutput);
                        // The first match wins and later devices are not examined. If nothing
                        // matches, no device is added and _componentId stays empty.
                        break;
                    }
                    finally
                    {
                        if (Marshal.IsComObject(slOutput))
                            Marshal.ReleaseComObject(slOutput);
                    }
                }
            }
            finally
            {
                if (Marshal.IsComObject(deviceMgr))
                    Marshal.ReleaseComObject(deviceMgr);
            }
        }

        public string Id { get { return _id; } }
        public Guid ComponentId { get { return _componentId; } }
        public List<OutputProgram> OutputPrograms { get; } = new List<OutputProgram>();

        /// <summary>
        /// The engine's output device with the given class id, or null; the caller owns it.
        /// </summary>
        public static object GetOutputDevice(ISLGraph slGraph, Guid componentId)
        {
            // Walks the engine's output devices one at a time; when Next yields null, the walk
            // ends and null is returned.
            SLEnumOutputDevice enumOutput = slGraph.GetEnumOutputDevice();
            try
            {
                enumOutput.Reset();
                while (true)
                {
                    object outputDevice;
                    uint fetched;
                    enumOutput.Next(1, out outputDevice, out fetched);
                    if (outputDevice == null)
                        return null;
                    ISLPersist persist = outputDevice as ISLPersist;
                    // A device without ISLPersist cannot match. A non-matching device is released
                    // before the next fetch, while the match is returned unreleased.
                    if ((persist != null) && (persist.GetClassID() == componentId))
                        return outputDevice;
                    if (Marshal.IsComObject(outputDevice))
                        Marshal.ReleaseComObject(outputDevice);
                }
            }
            finally
            {
                // The enumerator is released on every exit, including the return of a match.
                if (Marshal.IsComObject(enumOutput))
                    Marshal.ReleaseComObject(enumOutput);
            }
        }

        /// <summary>
        /// GetConfiguration, SetConfiguration (display name, device type, Settings), GetStatistics
        /// (of the engine's device, while the graph runs) and SetClocks.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
            XmlAttribute attrRequest = (xmlRequest != null) ? XmlHelper.GetAttributeByName(xmlRequest, "Request") : null;
            // Without a Request attribute, false is returned and nothing is written to the result.
            if (attrRequest == null)
                return false;
            if (attrRequest.Value == "GetConfiguration")
            {
                // A null configuration is reported as an empty attribute.
                XmlHelper.AppendAttribute(xmlResult, "Configuration", _configuration ?? string.Empty);
                return true;
            }
            if (attrRequest.Value == "SetConfiguration")
            {
                XmlAttribute attr = XmlHelper.GetAttributeByName(xmlRequest, "DisplayName");
                if (attr != null)
                    _displayName = attr.Value;
                XmlAttribute attrFilterName = XmlHelper.GetAttributeByName(xmlRequest, "FilterName");
                XmlAttribute attrType = XmlHelper.GetAttributeByName(xmlRequest, "TypeDevice");
                // As in the constructor, a new identity needs both attributes. It also replaces
                // the subtype, clearing it when SubtypeDevice is absent.
                if ((attrFilterName != null) && (attrType != null))
                {
                    _filterName = attrFilterName.Value;
                    _type = attrType.Value;
                    _subtype = XmlHelper.GetAttributeByName(xmlRequest, "SubtypeDevice")?.Value;
                }
                attr = XmlHelper.GetAttributeByName(xmlRequest, "Configuration");
                if (attr != null)
                    _configuration = attr.Value;
                // Only the model changes; an engine device that was already added is not
                // reconfigured here.
                return true;
            }
            if (attrRequest.Value == "GetStatistics")
                return Utils.GetStatistics(_graph.GraphName, slGraph => GetOutputDevice(slGraph, _componentId), true, "Output device " + _id, xmlResult);
            if (attrRequest.Value == "SetClocks")
            {
                // Marks this device on the graph; Save then writes HasClocks, which the engine
                // constructor reads back.
                _graph.DeviceWithClocks = this;
                return true;
            }
            return false;
        }

        public OutputProgram GetOutputProgramByIndex(uint index)
        {
            // Returns the first program with that Index, or null.
            foreach (OutputProgram outputProgram in OutputPrograms)
            {
                if (outputProgram.Index == index)
                    return outputProgram;
            }
            return null;
        }

        /// <summary>
        /// Writes the device identity attributes, as InputDevice.Save does.
        /// </summary>
        internal XmlNode Save(XmlDocument xmlDoc, XmlNode xmlOutputDevices)
        {
            XmlNode xmlOutputDevice = xmlOutputDevices.AppendChild(xmlDoc.CreateElement("OutputDevice"));
            // Id is always written, including a generated one, so a reload keeps the same id.
            XmlHelper.AppendAttribute(xmlOutputDevice, "Id", _id);
            if (_displayName != null)
                XmlHelper.AppendAttribute(xmlOutputDevice, "DisplayName", _displayName);
            if ((_filterName != null) && (_type != null))
            {
                XmlHelper.AppendAttribute(xmlOutputDevice, "FilterName", _filterName);
                XmlHelper.AppendAttribute(xmlOutputDevice, "TypeDevice", _type);
            }
            if (!string.IsNullOrEmpty(_subtype))
                XmlHelper.AppendAttribute(xmlOutputDevice, "SubtypeDevice", _subtype);
            if (_graph.DeviceWithClocks == this)
                XmlHelper.AppendAttribute(xmlOutputDevice, "HasClocks", "True");
            return xmlOutputDevice;
        }

        /// <summary>
        /// The identity plus the Settings the device was configured with.
        /// </summary>
        internal void SaveConfiguration(XmlDocument xmlDoc, XmlNode xmlOutputDevices)
        {
            XmlNode xmlOutputDevice = Save(xmlDoc, xmlOutputDevices);
            XmlDocument xmlDocumentAux = new XmlDocument();
            // Wrapping the text in Root lets a Settings fragment with several top-level elements
            // parse. A null configuration gives "<Root></Root>", and malformed text set through
            // SetConfiguration throws XmlException here.
            xmlDocumentAux.LoadXml("<Root>" + _configuration + "</Root>");
            XmlHelper.CopyNode(xmlDoc, xmlOutputDevice, xmlDocumentAux.DocumentElement);
        }
    }
}
