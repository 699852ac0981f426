/*
 * Holds one output program's settings in memory, fills them from a saved element or a
 * SetConfiguration request, pushes them into the engine and writes them back. The static Add and
 * Remove keep each program in two lists at once, its owner's and its output device's, so both
 * lists change together. SetConfiguration parses for both the constructor and requests, so saved
 * elements and requests share one set of attributes. LoadComponents needs a built engine graph: it
 * first attaches the program to the device, then walks the engine's output programs to apply the
 * Stream PID mapping. SaveConfiguration writes the attributes SetConfiguration reads, so a saved
 * program loads back with the same values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using SLGraphInstanceLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// A program sent to an output device from an input program, title engine, encoder or splicer.
    /// Saved under its source as an OutputDevice element: Id names the device, OutputProgram the
    /// program; Stream children map an input PID (Id) to an output PID (PID).
    /// </summary>
    class OutputProgram
    {
        /// <summary>
        /// Fixed for the program's life; a loaded program keeps its saved OutputProgram value, and
        /// a new one gets a fresh GUID.
        /// </summary>
        private readonly string _id;
        private uint _index;
        private string _name;
        private string _provider;
        private uint _pid;
        /// <summary>
        /// Stays -1 until a PIDPCR attribute is read; it is passed unchanged to the engine as the
        /// user-defined PCR PID.
        /// </summary>
        private int _pcrPid = -1;
        /// <summary>
        /// Input PID to output PID pairs in the order read; as a list, a repeated input PID is
        /// kept, and the first pair wins in LoadComponents.
        /// </summary>
        private readonly List<KeyValuePair<uint, uint>> _streams = new List<KeyValuePair<uint, uint>>();

        public OutputProgram(OutputDevice outputDevice, XmlNode xmlOutputProgram)
        {
            OutputDevice = outputDevice;
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlOutputProgram, "OutputProgram");
            // Add passes the request itself here, so a request carrying an OutputProgram attribute
            // sets the id too.
            _id = (attr != null) ? attr.Value : Guid.NewGuid().ToString();
            SetConfiguration(xmlOutputProgram);
        }

        /// <summary>
        /// Number, PID, PIDPCR, Name, Provider and the Stream PID pairs, from a saved program or a
        /// request.
        /// </summary>
        private void SetConfiguration(XmlNode xmlOutputProgram)
        {
            XmlAttribute attr;
            // Number and PID fall back to 0 when missing or not an unsigned integer, since
            // GetUintAttribute zeroes its output first.
            XmlHelper.GetUintAttribute(xmlOutputProgram, "Number", out _index);
            XmlHelper.GetUintAttribute(xmlOutputProgram, "PID", out _pid);
            attr = XmlHelper.GetAttributeByName(xmlOutputProgram, "PIDPCR");
            // Read only when PIDPCR is present: a missing attribute leaves the previous value
            // (initially -1), while an unparseable one gives 0 because TryParse zeroes its output
            // on failure.
            if (attr != null)
                int.TryParse(attr.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _pcrPid);
            attr = XmlHelper.GetAttributeByName(xmlOutputProgram, "Name");
            _name = (attr != null) ? attr.Value : string.Empty;
            attr = XmlHelper.GetAttributeByName(xmlOutputProgram, "Provider");
            _provider = (attr != null) ? attr.Value : string.Empty;

            // The mapping is replaced, not merged: a SetConfiguration request with no Stream
            // children leaves no mappings.
            _streams.Clear();
            foreach (XmlNode xmlStream in xmlOutputProgram.ChildNodes)
            {
                uint inputPid, outputPid;
                // A Stream is kept only when both Id and PID parse as unsigned integers; other
                // children are skipped silently.
                if ((xmlStream.NodeType == XmlNodeType.Element) && (xmlStream.Name == "Stream") &&
                    XmlHelper.GetUintAttribute(xmlStream, "Id", out inputPid) && XmlHelper.GetUintAttribute(xmlStream, "PID", out outputPid))
                    _streams.Add(new KeyValuePair<uint, uint>(inputPid, outputPid));
            }
        }

        public string Id { get { return _id; } }

        /// <summary>
        /// SetConfiguration is the one request of an output program.
        /// </summary>
        public bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            // The Request element is read from the request document; xmlObj and xmlResult are not
            // used.
            XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
            XmlAttribute attrRequest = (xmlRequest != null) ? XmlHelper.GetAttributeByName(xmlRequest, "Request") : null;
            // Any other request, or a missing Request attribute, returns false and changes
            // nothing.
            if ((attrRequest == null) || (attrRequest.Value != "SetConfiguration"))
                return false;
            SetConfiguration(xmlRequest);
            return true;
        }

        /// <summary>
        /// AddOutputProgram of a title engine or splicer: a program on the named output device, which
        /// both keep.
        /// </summary>
        public static bool Add(Graph graph, List<OutputProgram> outputPrograms, XmlNode xmlRequest, XmlNode xmlResult)
        {
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlRequest, "OutputDevice");
            OutputDevice outputDevice = (attr != null) ? graph.GetOutputDevice(attr.Value) : null;
            // An unknown or missing OutputDevice id yields false before anything is created.
            if (outputDevice == null)
                return false;
            OutputProgram outputProgram = new OutputProgram(outputDevice, xmlRequest);
            // The program goes into both the device's list and the owner's list; Remove takes it
            // out of both.
            outputDevice.OutputPrograms.Add(outputProgram);
            outputPrograms.Add(outputProgram);
            XmlHelper.AppendAttribute(xmlResult, "Id", outputProgram.Id);
            return true;
        }

        /// <summary>
        /// RemoveOutputProgram: the program with the Number on the named output device.
        /// </summary>
        public static bool Remove(Graph graph, List<OutputProgram> outputPrograms, XmlNode xmlRequest)
        {
            XmlAttribute attr = XmlHelper.GetAttributeByName(xmlRequest, "OutputDevice");
            OutputDevice outputDevice = (attr != null) ? graph.GetOutputDevice(attr.Value) : null;
            uint number;
            // The program is found through the device by its Number, not by its id.
            OutputProgram outputProgram = ((outputDevice != null) && XmlHelper.GetUintAttribute(xmlRequest, "Number", out number)) ? outputDevice.GetOutputProgramByIndex(number) : null;
            // Removing from the owner's list first means a program found on the device but held by
            // another title engine or splicer returns false and stays on the device.
            if ((outputProgram == null) || !outputPrograms.Remove(outputProgram))
                return false;
            outputDevice.OutputPrograms.Remove(outputProgram);
            return true;
        }
        public uint Index { get { return _index; } }
        public OutputDevice OutputDevice { get; }

        /// <summary>
        /// Drops the PID mapping once the source streams are no longer the configured ones.
        /// </summary>
        public void ClearStreams()
        {
            // Only the PID pairs are dropped; number, PIDs, name and provider remain.
            _streams.Clear();
        }

        /// <summary>
        /// Sends the source program (an input program, title engine, encoder or splicer of the
        /// engine) to the engine's output device and renumbers the mapped streams.
        /// </summary>
        public void LoadComponents(ISLGraph slGraph, object slParent)
        {
            ISLProgram slProgram = slParent as ISLProgram;
            // Looked up by the device's ComponentId, not by its wrapper Id.
            object slDevice = OutputDevice.GetOutputDevice(slGraph, OutputDevice.ComponentId);
            if ((slProgram == null) || (slDevice == null))
                throw new Exception("Output device " + OutputDevice.Id + " is not in the graph.");

            tagSLProgramInfo programInfo = new tagSLProgramInfo();
            programInfo.bstrName = _name;
            programInfo.bstrProvider = _provider;
            programInfo.ulNumber = _index;
            programInfo.dwProgramID = _pid;
            programInfo.nUserDefPCRPID = _pcrPid;
            // After this call the engine holds an output program on slDevice, which the loop below
            // finds and renumbers.
            slProgram.AddOutputDevice(ref programInfo, slDevice);

            SLEnumOutputProgram enumOutputProgram = slProgram.GetEnumOutputProgram();
            try
            {
                enumOutputProgram.Reset();
                while (true)
                {
                    SLOutputProgram slOutputProgram;
                    uint fetched;
                    // One program per call; a null result ends the enumeration.
                    enumOutputProgram.Next(1, out slOutputProgram, out fetched);
                    if (slOutputProgram == null)
                        break;
                    // Only programs on this device are renumbered; the parent's output programs on
                    // other devices keep their PIDs.
                    if (slOutputProgram.GetOutputDevice() == slDevice)
                    {
                        for (uint i = 0; i < slOutputProgram.GetCountStream(); i++)
                        {
                            SLStream slStream = slOutputProgram.GetStreamByIndex(i);
                            // Example: with pairs (256, 4096) and (257, 4097), a stream whose PID
                            // is 257 becomes 4097; a stream with no matching pair keeps its PID.
                            foreach (KeyValuePair<uint, uint> pids in _streams)
                            {
                                if (pids.Key == slStream.GetStreamPID())
                                {
                                    slStream.SetStreamPID(pids.Value);
                                    break;
                                }
                            }
                        }
                    }
                    // Each fetched program is released as soon as it is handled, whether or not it
                    // was on this device.
                    if (Marshal.IsComObject(slOutputProgram))
                        Marshal.ReleaseComObject(slOutputProgram);
                }
            }
            finally
            {
                // The finally releases the enumerator and device even when a renumbering call
                // throws; slProgram belongs to the caller and is not released here.
                if (Marshal.IsComObject(enumOutputProgram))
                    Marshal.ReleaseComObject(enumOutputProgram);
                if (Marshal.IsComObject(slDevice))
                    Marshal.ReleaseComObject(slDevice);
            }
        }

        public bool SaveConfiguration(XmlDocument xmlDoc, XmlNode xmlParent)
        {
            // The element is named OutputDevice to match the children that LoadLinks of title
            // engines and splicers look for.
            XmlNode xmlOutputProgram = xmlParent.AppendChild(xmlDoc.CreateElement("OutputDevice"));
            XmlHelper.AppendAttribute(xmlOutputProgram, "Id", OutputDevice.Id);
            XmlHelper.AppendAttribute(xmlOutputProgram, "OutputProgram", _id);
            XmlHelper.AppendAttribute(xmlOutputProgram, "Number", _index.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AppendAttribute(xmlOutputProgram, "Name", _name);
            XmlHelper.AppendAttribute(xmlOutputProgram, "Provider", _provider);
            XmlHelper.AppendAttribute(xmlOutputProgram, "PID", _pid.ToString(CultureInfo.InvariantCulture));
            // Written even when it is -1, so a reload restores the same value.
            XmlHelper.AppendAttribute(xmlOutputProgram, "PIDPCR", _pcrPid.ToString(CultureInfo.InvariantCulture));
            foreach (KeyValuePair<uint, uint> pids in _streams)
            {
                XmlNode xmlStream = xmlOutputProgram.AppendChild(xmlDoc.CreateElement("Stream"));
                XmlHelper.AppendAttribute(xmlStream, "Id", pids.Key.ToString(CultureInfo.InvariantCulture));
                XmlHelper.AppendAttribute(xmlStream, "PID", pids.Value.ToString(CultureInfo.InvariantCulture));
            }
            return true;
        }
    }
}
