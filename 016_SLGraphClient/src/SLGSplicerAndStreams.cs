/*
 * Models a splicer on the client side, along with the stream descriptions it works with.
 * SLGSplicer keeps a cached configuration string and a list of output programs. Each of its server
 * operations builds an XML request and sends it through the graph's scheduler together with the
 * splicer's own identifying XML string. Local state changes only when the scheduler reports
 * success. Failures come back as HR codes, and the error record cleared at the start of most
 * requests is what GetLastErrorInfo later reports. SLGStream and SLGSubstream hold values taken
 * from constructor arguments or from XML nodes, and a stream loads its Substream child elements
 * into its own list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.ServiceModel.Channels;
using System.Security.Cryptography;
using System.Timers;
using System.Windows.Forms;
namespace SLGraphClient
{
    /// <summary>
    /// Provides access to the SmartLink splicer device.
    /// </summary>
    [Guid("91B6513A-D074-41bb-9C88-D048AA47248F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SLGraphClient.SLGSplicer")]
    public class SLGSplicer : ISLGSplicer, ISLGSupportErrorInfo, ISLGComponent
    {
        /// <summary>
        /// Builds a splicer from a known id and configuration. Assigning Configuration goes through
        /// the private setter, which also extracts Number from the XML. The object string is built
        /// non-recursively because the output program list is still empty here.
        /// </summary>
        internal SLGSplicer(SLGGraph graph, string id, string configuration)
        {
            _scheduler = graph.Scheduler;
            _graph = graph;
            _name = "Splicer";
            _id = id;
            Configuration = configuration;
            _isInitialized = true;
            UpdateBriefInfo();
            UpdateObjectString(false);
        }

        /// <summary>
        /// Builds a splicer from a server XML description. The Id attribute is read outside any try
        /// block, so a failure there propagates to the caller.
        /// </summary>
        internal SLGSplicer(SLGGraph graph, XmlNode xmlSplicer, SLGInputProgram inputProgram)
        {
            _scheduler = graph.Scheduler;
            _graph = graph;
            _name = "Splicer";
            _id = XmlHelper.GetAttributeByName(xmlSplicer, XmlTags.Id).Value;
            // Errors from update are swallowed. If reading the settings throws, Configuration
            // stays null and IsInitialized stays false, because update clears the flag before that
            // read.
            try
            {
                update(xmlSplicer);
            }
            catch
            { }
            // Only element children whose name matches OutputDevice, ignoring case, become output
            // programs, and each one shares the input program passed in. Text, comments and other
            // elements are skipped.
            foreach (XmlNode node in xmlSplicer.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    if (string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
                    {
                        _outputPrograms.Add(new SLGOutputProgram(graph, node, inputProgram));
                    }
                }
            }
            // Non-recursive, so the output programs just built are not asked to rebuild their
            // strings here.
            UpdateBriefInfo();
            UpdateObjectString(false);
        }

        /// <summary>
        /// Serializes a small element carrying the splicer id and the current graph and server
        /// names into _xmlObjString, which every request method passes to the scheduler as the
        /// target. The names are captured at call time, so the string does not follow later renames
        /// until this runs again. With bRecursive true it also asks each listed output program to
        /// rebuild its own string.
        /// </summary>
        internal void UpdateObjectString(bool bRecursive)
        {
            // Graph
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.AppendChild((XmlNode)doc.CreateElement(XmlTags.Splicer));
            XmlHelper.AppendAttribute(node, XmlTags.Id, _id);
            XmlHelper.AppendAttribute(node, XmlTags.Graph, _graph.Name);
            // _graph.Server must be set before this runs; neither constructor catches an exception
            // raised while building the string.
            XmlHelper.AppendAttribute(node, XmlTags.Server, _graph.Server.Name);
            _xmlObjString = XmlHelper.WriteToString(doc);
            if (bRecursive)
            {
                // Output program
                foreach (SLGOutputProgram program in _outputPrograms)
                {
                    program.UpdateObjectString();
                }
            }
        }

        /// <summary>
        /// BriefInfo shows only the name. Number is not included, so it differs from ToString once
        /// a splicer ID is configured.
        /// </summary>
        private void UpdateBriefInfo()
        {
            _briefInfo = "Name: " + _name;
        }

        #region Properties

        /// <summary>
        /// Parent graph.
        /// </summary>
        public SLGGraph Graph
        {
            get
            {
                return _graph;
            }
        }

        /// <summary>
        /// Splicer identification number.
        /// </summary>
        internal string Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Splicer name that helps to differentiate the outputs.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Raw configuration XML as last accepted locally, whether from the constructor, from
        /// SetConfiguration or from the server's Settings data via update.
        /// </summary>
        public string Configuration
        {
            get
            {
                return _configuration;
            }
            // Every assignment re-derives Number. Example: "<Settings><Param Name=\"Splicer ID\"
            // Value=\"5\" /></Settings>" parses, the search among the root's children finds that
            // Param, and Number becomes "5". Malformed XML is swallowed and leaves Number null.
            private set
            {
                _configuration = value;
                // Cleared first, so an empty configuration, an unparsable one or one without a
                // Splicer ID does not keep the previous number.
                Number = null;
                if (!string.IsNullOrEmpty(_configuration))
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(_configuration);
                        // FirstChild is the document's first node, not necessarily the root
                        // element. If the text begins with an XML declaration, FirstChild is that
                        // declaration, its ChildNodes are empty and no number is found.
                        if (document.FirstChild != null)
                        {
                            // Only the direct children of that first node are searched, with the
                            // Param element name and the Name attribute value "Splicer ID" passed
                            // to the helper.
                            XmlNode node = XmlHelper.GetFirtsElementByAttribute(document.FirstChild.ChildNodes, "Param", "Name", "Splicer ID");
                            // The type test also rejects a null result, so a missing parameter
                            // simply leaves Number null.
                            if (node is XmlElement)
                            {
                                Number = (node as XmlElement).GetAttribute("Value");
                            }
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Identifying number around which the full name is constructed after the
        /// name.
        /// </summary>
        public string Number
        {
            // Written only by the Configuration setter. It is null when no configuration has
            // supplied a Splicer ID.
            get;
            private set;
        }

        /// <summary>
        /// Determines whether splicer has been initialized.
        /// </summary>
        public bool IsInitialized
        {
            // True after the id constructor, after a successful SetConfiguration and after update
            // finishes reading the settings. It is false while update runs or if that read failed.
            get
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Brief information to show in the application.
        /// </summary>
        public string BriefInfo
        {
            get
            {
                return _briefInfo;
            }
        }

        #endregion

        /// <summary>
        /// Initiate enumeration process.
        /// </summary>
        public IEnumerator<SLGOutputProgram> GetOutputProgramsEnumerator()
        {
            // Enumerates the live list. Adding or removing output programs through this splicer
            // during enumeration makes the List enumerator throw on its next step.
            return (_outputPrograms.GetEnumerator());
        }

        public override string ToString()
        {
            // Example: Number "5" gives "Splicer #5", while a null or empty Number gives just
            // "Splicer".
            if (string.IsNullOrEmpty(Number))
            {
                return _name;
            }
            else
            {
                return string.Format("{0} #{1}", _name, Number);
            }
        }

        #region Interface members
        /// <summary>
        /// Retrieves current output device configuration.
        /// </summary>
        public int GetConfiguration(out string configuration)
        {
            // Returns the cached string without contacting the server and always reports S_OK,
            // even when the value is null.
            configuration = _configuration;
            return HR.S_OK;
        }

        /// <summary>
        /// Adjusts new an output device configuration.
        /// </summary>
        /// <remarks>
        /// <para>The split configuration must be loaded after creating the output device.</para>
        /// <para>The XML format of the output device configuration is shown below:</para>
        /// <para>&lt;Param Name="Splicer ID" Value="5" /&gt;</para>
        /// <para>&lt;Param Name="Start From" Value="Now" /&gt;</para>
        /// <para>&lt;Param Name="SDU-1" Value="1" /&gt;</para>
        /// <para>&lt;Param Name="SDU-2" Value="1" /&gt;</para>
        /// .
        /// .
        /// .
        /// <para>&lt;Param Name="SDU-N" Value="2" /&gt;</para>
        /// </remarks>
        /// <param name="configuration">Device configuration.</param>
        public int SetConfiguration(string configuration)
        {
            try
            {
                // Cleared up front so that GetLastErrorInfo describes this call only.
                _errorInfo.Clear();
                //> Request data
                XmlDocument xmlRequestDoc = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequestDoc.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Request));
                // The request element and the attribute naming the operation both use the Request
                // tag. The whole configuration XML travels as one attribute value, escaped by the
                // serializer.
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.SetConfiguration);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Configuration, configuration);
                string strResponseData = string.Empty;
                string strRequestData = XmlHelper.WriteToString(xmlRequestDoc);
                // The response body is not read. Local state changes only after the scheduler
                // reports success, so a rejected configuration leaves Configuration, Number and
                // IsInitialized as they were.
                if (_scheduler.ProcessRequest(_xmlObjString, strRequestData, out strResponseData, _errorInfo))
                {
                    Configuration = configuration;
                    _isInitialized = true;
                    UpdateBriefInfo();
                    return HR.S_OK;
                }
            }
            catch
            { }
            // Reached both when the scheduler reports failure and on any exception, including one
            // thrown before the request is sent.
            return HR.E_FAIL;
        }

        /// <summary>
        /// Updates the output device configuration from the server.
        /// </summary>
        public int UpdateConfiguration()
        {
            // Pulls the configuration from the server. The response root element goes to update,
            // which replaces Configuration with what GetChildsXml returns for the Settings tag and
            // so re-derives Number. Malformed response XML throws inside the try and yields
            // E_FAIL.
            try
            {
                _errorInfo.Clear();
                XmlDocument xmlRequestDoc = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequestDoc.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.GetConfiguration);
                string strResponseData = string.Empty;
                string strRequestData = XmlHelper.WriteToString(xmlRequestDoc);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequestData, out strResponseData, _errorInfo))
                {
                    XmlDocument xmlResponseDoc = new XmlDocument();
                    xmlResponseDoc.LoadXml(strResponseData);
                    update(xmlResponseDoc.DocumentElement);
                    UpdateBriefInfo();
                    return HR.S_OK;
                }
            }
            catch
            { }
            return HR.E_FAIL;
        }

        /// <summary>
        /// Retrieves device statistics data.
        /// </summary>
        /// <remarks>
        /// <para>The XML format of the statistics data is shown below:</para>
        /// <para>&lt;Statistics&gt;</para>
        /// <para>&lt;Param Name="Information" Value="Missing frames
        /// detected"/&gt;</para>
        /// <para>&lt;Param Name="Status" Value="1"/&gt;</para>
        /// <para>&lt;/Statistics&gt;</para>
        /// </remarks>
        public int GetStatistics(out string statistics)
        {
            // The out value stays null on every failure path, including a scheduler success whose
            // response lacks the Result element or its Statistics attribute.
            statistics = null;
            try
            {
                _errorInfo.Clear();
                XmlDocument xmlRequestDoc = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequestDoc.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.GetStatistics);
                string strResponseData = string.Empty;
                string strRequestData = XmlHelper.WriteToString(xmlRequestDoc);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequestData, out strResponseData, _errorInfo))
                {
                    XmlDocument xmlResponseDoc = new XmlDocument();
                    xmlResponseDoc.LoadXml(strResponseData);
                    // Searches only the document's top-level nodes, so the Result element has to
                    // be the response root.
                    XmlNode xmlResultNode = XmlHelper.GetFirtsElementByName(xmlResponseDoc.ChildNodes, XmlTags.Result);
                    if (xmlResultNode == null)
                    {
                        return HR.E_FAIL;
                    }
                    XmlAttribute xmlStatistics = XmlHelper.GetAttributeByName(xmlResultNode, XmlTags.Statistics);
                    if (xmlStatistics == null)
                    {
                        return HR.E_FAIL;
                    }
                    // Statistics arrive as a single attribute value of Result and are returned
                    // unparsed.
                    statistics = xmlStatistics.Value;
                    return HR.S_OK;
                }
            }
            catch
            { }
            return HR.E_FAIL;
        }

        /// <summary>
        /// Adds output program.
        /// </summary>
        /// <param name="device">Output device.</param>
        /// <param name="index">Output program index.</param>
        /// <param name="pid">Output program service ID.</param>
        /// <param name="pidPCR">Output program PCR service ID.</param>
        /// <param name="name">Output program name.</param>
        /// <param name="provider">Output program service provider name.</param>
        /// <param name="inputPIDs">Input program service IDs.</param>
        /// <param name="outputPIDs">Output program service IDs.</param>
        /// <param name="program">Adding output program object.</param>
        public int AddOutputProgram2(SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program)
        {
            program = null;
            try
            {
                _errorInfo.Clear();
                // The occupied-index test passes program to GetProgamByIndex. On E_INVALIDARG for
                // an index already used on the device, program therefore holds whatever that call
                // wrote out, so callers should rely on the return code rather than on program
                // being null.
                if ((device == null) || (string.IsNullOrEmpty(name)) || (inputPIDs == null) || (outputPIDs == null) || (inputPIDs.Length < 1) || (inputPIDs.Length != outputPIDs.Length) || (device.GetProgamByIndex(index, out program) == HR.S_OK))
                {
                    return HR.E_INVALIDARG;
                }
                XmlDocument xmlRequestDoc = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequestDoc.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.AddOutputProgram);
                // The program index travels in the Number attribute. The provider is not put in
                // the request and is kept only on the local object.
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Number, index.ToString());
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.PID, pid.ToString());
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.PIDPCR, pidPCR.ToString());
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Name, name);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.OutputDevice, device.Id);
                // Each Stream element pairs inputPIDs[i] with outputPIDs[i]. Example: inputs {256,
                // 257} and outputs {512, 513} give Stream Id="256" PID="512" and Stream Id="257"
                // PID="513".
                for (int i = 0; i < inputPIDs.Length; i++)
                {
                    XmlNode xmlStreamNode = xmlRequestNode.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStreamNode, XmlTags.Id, inputPIDs[i].ToString());
                    XmlHelper.AppendAttribute(xmlStreamNode, XmlTags.PID, outputPIDs[i].ToString());
                }
                string strResponseData = string.Empty;
                string strRequestData = XmlHelper.WriteToString(xmlRequestDoc);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequestData, out strResponseData, _errorInfo))
                {
                    XmlDocument xmlResponseDoc = new XmlDocument();
                    xmlResponseDoc.LoadXml(strResponseData);
                    XmlNode xmlResultNode = XmlHelper.GetFirtsElementByName(xmlResponseDoc.ChildNodes, XmlTags.Result);
                    if (xmlResultNode == null)
                    {
                        return HR.E_FAIL;
                    }
                    // The server's new program id is read from the Result element's Id attribute
                    // without a null check. If that read throws, the catch returns E_FAIL after
                    // the server has already accepted the request, and no local object is created.
                    string programId = XmlHelper.GetAttributeByName(xmlResultNode, XmlTags.Id).Value;
                    // The new output program is linked to the input program that the graph returns
                    // for this splicer.
                    SLGInputProgram inputProgram = _graph.GetInputProgram(this);
                    SLGOutputProgram outputProgram = new SLGOutputProgram(_scheduler, device, programId, index, pid, pidPCR, name, provider, inputProgram, inputPIDs, outputPIDs);
                    // Added to this splicer's list, which GetOutputProgram and RemoveOutputProgram
                    // search.
                    _outputPrograms.Add(outputProgram);
                    program = outputProgram;
                    return HR.S_OK;
                }
            }
            catch
            { }
            return HR.E_FAIL;
        }
        /// <summary>
        /// Adds output program.
        /// </summary>
        /// <param name="device">Output device.</param>
        /// <param name="index">Output program index.</param>
        /// <param name="pid">Output program service ID.</param>
        /// <param name="name">Output program name.</param>
        /// <param name="provider">Output program service provider name.</param>
        /// <param name="inputPIDs">Input program service IDs.</param>
        /// <param name="outputPIDs">Output program service IDs.</param>
        /// <param name="program">Adding output program object.</param>
        public int AddOutputProgram(SLGOutputDevice device, uint index, uint pid, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program)
        {
            // Follows the same flow as AddOutputProgram2, except that no PCR PID is sent and the
            // local object is built with the constructor that takes none.
            program = null;
            try
            {
                _errorInfo.Clear();
                // Same validation as AddOutputProgram2. On E_INVALIDARG for an occupied index,
                // program may already hold what GetProgamByIndex returned.
                if ((device == null) || (string.IsNullOrEmpty(name)) || (inputPIDs == null) || (outputPIDs == null) || (inputPIDs.Length < 1) || (inputPIDs.Length != outputPIDs.Length) || (device.GetProgamByIndex(index, out program) == HR.S_OK))
                {
                    return HR.E_INVALIDARG;
                }
                XmlDocument xmlRequestDoc = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequestDoc.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.AddOutputProgram);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Number, index.ToString());
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.PID, pid.ToString());
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Name, name);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.OutputDevice, device.Id);
                for (int i = 0; i < inputPIDs.Length; i++)
                {
                    XmlNode xmlStreamNode = xmlRequestNode.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStreamNode, XmlTags.Id, inputPIDs[i].ToString());
                    XmlHelper.AppendAttribute(xmlStreamNode, XmlTags.PID, outputPIDs[i].ToString());
                }
                string strResponseData = "";
                string strRequestData = XmlHelper.WriteToString(xmlRequestDoc);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequestData, out strResponseData, _errorInfo))
                {
                    XmlDocument xmlResponseDoc = new XmlDocument();
                    xmlResponseDoc.LoadXml(strResponseData);
                    XmlNode xmlResultNode = XmlHelper.GetFirtsElementByName(xmlResponseDoc.ChildNodes, XmlTags.Result);
                    if (xmlResultNode == null)
                    {
                        return HR.E_FAIL;
                    }
                    string programId = XmlHelper.GetAttributeByName(xmlResultNode, XmlTags.Id).Value;
                    SLGInputProgram inputProgram = _graph.GetInputProgram(this);
                    SLGOutputProgram outputProgram = new SLGOutputProgram(_scheduler, device, programId, index, pid, name, provider, inputProgram, inputPIDs, outputPIDs);
                    _outputPrograms.Add(outputProgram);
                    program = outputProgram;
                    return HR.S_OK;
                }
            }
            catch
            { }
            return HR.E_FAIL;
        }

        /// <summary>
        /// Initiate enumeration process.
        /// </summary>
        public int GetOutputProgramsEnumerator(out IEnumerator progEnum)
        {
            // A non-generic enumerator over the same live list, for callers that use IEnumerator.
            progEnum = _outputPrograms.GetEnumerator();
            return HR.S_OK;
        }

        /// <summary>
        /// Retrieves output program by index.
        /// </summary>
        /// <param name="device">Output device.</param>
        /// <param name="index">Program index.</param>
        public int GetOutputProgram(SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram)
        {
            // A purely local lookup. No request is sent and _errorInfo is not cleared, so
            // GetLastErrorInfo still reports the previous request.
            outputProgram = null;
            try
            {
                if (device == null)
                {
                    return (HR.E_FAIL);
                }
                foreach (SLGOutputProgram program in _outputPrograms)
                {
                    // Devices are matched by their Id string rather than by reference, and the
                    // first program with a matching index in list order wins.
                    if ((program.Device.Id == device.Id) && (program.Index == index))
                    {
                        outputProgram = program;
                        return (HR.S_OK);
                    }
                }
            }
            catch
            { }
            return (HR.E_FAIL);
        }

        /// <summary>
        /// Removes output program.
        /// </summary>
        /// <param name="outputProgram">Output program interface.</param>
        public int RemoveOutputProgram(SLGOutputProgram outputProgram)
        {
            // A null argument throws on outputProgram.Device and ends as E_FAIL through the catch.
            try
            {
                _errorInfo.Clear();
                // Replaces the argument with the instance held in this splicer's list, found by
                // device id and index. A different object describing the same program therefore
                // removes the stored one, and a program not in the list fails without contacting
                // the server.
                if (this.GetOutputProgram(outputProgram.Device, outputProgram.Index, out outputProgram) != HR.S_OK)
                {
                    return HR.E_FAIL;
                }
                XmlDocument xmlRequestDoc = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequestDoc.AppendChild(xmlRequestDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.RemoveOutputProgram);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Number, outputProgram.Index.ToString());
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.OutputDevice, outputProgram.Device.Id);
                string strResponseData = "";
                string strRequestData = XmlHelper.WriteToString(xmlRequestDoc);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequestData, out strResponseData, _errorInfo))
                {
                    // After the server succeeds, the program is dropped from both this splicer's
                    // list and its device's OutputPrograms list.
                    _outputPrograms.Remove(outputProgram);
                    outputProgram.Device.OutputPrograms.Remove(outputProgram);
                    return HR.S_OK;
                }
            }
            catch
            { }
            return HR.E_FAIL;
        }

        /// <summary>
        /// Exports the current splicer configuration.
        /// </summary>
        /// <param name="fileName">Save destination.</param>
        public int ExportConfiguration(string fileName)
        {
            // Wraps the cached configuration in a Splicer root with an XML declaration and writes
            // it to fileName. A null configuration concatenates as empty and exports an empty
            // Splicer element. A configuration that carries its own XML declaration, or is not
            // well-formed, makes LoadXml throw and gives E_FAIL. No request is sent and _errorInfo
            // is untouched.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>" +
                               "<Splicer>" +
                               this._configuration +
                               "</Splicer>");

                // XmlDocument.Save replaces any existing file at that path.
                xmlDoc.Save(fileName);

                return (HR.S_OK);
            }
            catch
            { }
            return (HR.E_FAIL);
        }

        /// <summary>
        /// S_FALSE means the last request recorded no error (code S_OK), and S_OK means an error
        /// record is available. The description text is resolved by the scheduler from the stored
        /// code.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details = _errorInfo.details;

            if (_errorInfo.code == HR.S_OK)
            {
                return (HR.S_FALSE);
            }
            return (HR.S_OK);
        }

        #endregion

        #region Splicer members

        /// <summary>
        /// Removes local representations.
        /// </summary>
        internal void RemoveOutputProgramsLocal(SLGOutputDevice outputDevice)
        {
            // Matches are collected first and removed in a second pass, because removing from a
            // List while enumerating it makes the enumerator throw. Devices are compared with ==
            // here, not by Id as GetOutputProgram does.
            List<SLGOutputProgram> outputProgramsToRemove = new List<SLGOutputProgram>();
            foreach (SLGOutputProgram program in _outputPrograms)
            {
                if (program.Device == outputDevice)
                {
                    outputProgramsToRemove.Add(program);
                }
            }
            foreach (SLGOutputProgram program in outputProgramsToRemove)
            {
                _outputPrograms.Remove(program);
            }
        }

        /// <summary>
        /// Removes local representations.
        /// </summary>
        internal void RemoveOutputProgramsLocal()
        {
            // Detaches every program from its device's OutputPrograms list but leaves this
            // splicer's own list unchanged.
            foreach (SLGOutputProgram program in _outputPrograms)
            {
                program.Device.OutputPrograms.Remove(program);
            }
        }

        /// <summary>
        /// Determines whether output program is contained.
        /// </summary>
        /// <param name="outputProgram">Output program object.</param>
        internal bool ContainsOutputProgram(SLGOutputProgram outputProgram)
        {
            // Uses List.Contains, so the match follows SLGOutputProgram's Equals rather than
            // device id and index.
            return _outputPrograms.Contains(outputProgram);
        }

        /// <summary>
        /// Update informtion about splice output program.
        /// </summary>
        /// <param name="xmlSplicer">XML infrormation.</param>
        private void update(XmlNode xmlSplicer)
        {
            // IsInitialized is false while the settings are read. If GetChildsXml throws, the flag
            // stays false and Configuration keeps its previous value. The XML constructor swallows
            // that exception, and UpdateConfiguration turns it into E_FAIL.
            _isInitialized = false;
            Configuration = XmlHelper.GetChildsXml(xmlSplicer, XmlTags.Settings);
            _isInitialized = true;
        }
        #endregion

        /// <summary>
        /// Taken from the graph; every server request of this splicer goes through it.
        /// </summary>
        SLGScheduler _scheduler;
        /// <summary>
        /// Identifying XML built by UpdateObjectString and sent with each request to name this
        /// splicer.
        /// </summary>
        string _xmlObjString;
        SLGGraph _graph;
        string _id;
        string _name;
        string _configuration;
        bool _isInitialized;
        string _briefInfo;
        /// <summary>
        /// Programs here also sit in their device's OutputPrograms list; RemoveOutputProgram edits
        /// both lists, while each RemoveOutputProgramsLocal overload edits only one side.
        /// </summary>
        List<SLGOutputProgram> _outputPrograms = new List<SLGOutputProgram>();
        /// <summary>
        /// Cleared by the request methods, passed to the scheduler with each request and read back
        /// by GetLastErrorInfo.
        /// </summary>
        ErrorInfo _errorInfo = new ErrorInfo();
    }

    /// <summary>
    /// Describes basic information about output stream.
    /// </summary>
    [Guid("AFC479ED-8870-45b1-8283-C750DF97937E")]
    [ProgId("SLGraphClient.SLGStream")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SLGStream
    {
        /// <summary>
        /// Builds a stream from explicit values. Info is not set here and stays null, whereas the
        /// XML constructor defaults it to an empty string. The substream list starts empty.
        /// </summary>
        internal SLGStream(uint id, uint pid, string type, string language, bool usageFlag, string name, int isScrambled, int serviceType, int isRunning)
        {
            _id = id;
            _pid = pid;
            _type = type;
            _language = language;
            _usageFlag = usageFlag;
            _name = name;
            _isScrambled = isScrambled;
            _serviceType = serviceType;
            _isRunning = isRunning;
        }

        internal SLGStream(XmlNode xmlStream)
        {
            // PID is mandatory, and Convert throws out of the constructor on non-numeric text. Id
            // is optional: any failure while reading it is swallowed and leaves 0.
            _pid = Convert.ToUInt32(XmlHelper.GetAttributeByName(xmlStream, XmlTags.PID).Value);
            try
            {
                _id = Convert.ToUInt32(XmlHelper.GetAttributeByName(xmlStream, XmlTags.Id).Value);
            }
            catch
            { }

            // Type and language stay null when their attributes are absent.
            XmlAttribute xmlTypeAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.Type);
            if (xmlTypeAttribute != null)
            {
                _type = xmlTypeAttribute.Value;
            }

            XmlAttribute xmlLanguageAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.Language);
            if (xmlLanguageAttribute != null)
            {
                _language = xmlLanguageAttribute.Value;
            }

            XmlAttribute xmlUsageAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.Use);
            // The usage flag is true only for the exact text "1"; "true", " 1" or a missing
            // attribute all give false.
            _usageFlag = (xmlUsageAttribute != null) && (xmlUsageAttribute.Value == "1");

            _name = string.Empty;
            XmlAttribute xmlNameAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.Name);
            if (xmlNameAttribute != null)
            {
                _name = xmlNameAttribute.Value;
            }

            _info = string.Empty;
            XmlAttribute xmlInfoAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.Info);
            if (xmlInfoAttribute != null)
            {
                _info = xmlInfoAttribute.Value;
            }

            // int.TryParse writes 0 on failure, so a malformed value and a missing attribute both
            // end as 0. Example: IsScrambled="yes" gives 0.
            _isScrambled = 0;
            XmlAttribute xmlIsScrambledAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.IsScrambled);
            if (xmlIsScrambledAttribute != null)
            {
                int.TryParse(xmlIsScrambledAttribute.Value, out _isScrambled);
            }

            _serviceType = 0;
            XmlAttribute xmlServiceTypeAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.ServiceType);
            if (xmlServiceTypeAttribute != null)
            {
                int.TryParse(xmlServiceTypeAttribute.Value, out _serviceType);
            }

            _isRunning = 0;
            XmlAttribute xmlIsRunningAttribute = XmlHelper.GetAttributeByName(xmlStream, XmlTags.IsRunning);
            if (xmlIsRunningAttribute != null)
            {
                int.TryParse(xmlIsRunningAttribute.Value, out _isRunning);
            }

            // Substreams are loaded last, and an exception from a malformed Substream child
            // propagates out of this constructor.
            LoadSubstreams(xmlStream);
        }

        /// <summary>
        /// Clears the list first, so a repeated call replaces rather than appends. If one substream
        /// fails to parse, the exception leaves the list holding only the substreams parsed before
        /// it.
        /// </summary>
        internal void LoadSubstreams(XmlNode xmlStream)
        {
            _substreams.Clear();
            foreach (XmlNode node in xmlStream.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    if (string.Compare(node.Name, XmlTags.Substream, true) == 0)
                    {
                        _substreams.Add(new SLGSubstream(node));
                    }
                }
            }
        }

        /// <summary>
        /// Copies the scalar fields, but _substreams receives the source's list object itself. Both
        /// streams therefore share one substream list, and changes made through either appear in
        /// both.
        /// </summary>
        internal SLGStream(SLGStream stream)
        {
            this._id = stream._id;
            this._pid = stream._pid;
            this._type = stream._type;
            this._language = stream._language;
            this._usageFlag = stream._usageFlag;
            this._info = stream._info;
            _substreams = stream.Substreams;
            _name = stream._name;
            _isScrambled = stream._isScrambled;
            _serviceType = stream._serviceType;
            _isRunning = stream._isRunning;
        }

        /// <summary>
        /// Initiate enumeration process.
        /// </summary>
        public IEnumerator<SLGSubstream> GetSubstreamsEnumerator()
        {
            return (_substreams.GetEnumerator());
        }

        /// <summary>
        /// Stream substreams.
        /// </summary>
        public List<SLGSubstream> Substreams
        {
            // Returns the live list, so callers can add or remove substreams directly.
            get
            {
                return _substreams;
            }
        }

        /// <summary>
        /// Stream identification number.
        /// </summary>
        public uint Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Stream PID.
        /// </summary>
        public uint PID
        {
            get
            {
                return _pid;
            }
            set
            {
                _pid = value;
            }
        }

        /// <summary>
        /// Stream major type (Video, Audio, etc.).
        /// </summary>
        public string MajorType
        {
            // Read-only, filled from the Type attribute or the type constructor argument.
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Stream language.
        /// </summary>
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        /// <summary>
        /// Stream usage flag.
        /// </summary>
        public bool UsageFlag
        {
            get
            {
                return _usageFlag;
            }
            set
            {
                _usageFlag = value;
            }
        }

        /// <summary>
        /// PSI/SI information.
        /// </summary>
        public string Info
        {
            get
            {
                return _info;
            }
            // Only code in this assembly can change Info.
            internal set
            {
                _info = value;
            }
        }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// 0 - if not scrambled, 1 - if scrambled.
        /// </summary>
        public int IsScrambled
        {
            get
            {
                return _isScrambled;
            }
            set
            {
                _isScrambled = value;
            }
        }

        /// <summary>
        /// Service type.
        /// </summary>
        public int ServiceType
        {
            get
            {
                return _serviceType;
            }
            set
            {
                _serviceType = value;
            }
        }

        /// <summary>
        /// Running state. Running - 1, Stopped - 0.
        /// </summary>
        public int IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
            }
        }

        /// <summary>
        /// Displays the PID in decimal; for example, PID 256 shows as "256".
        /// </summary>
        public override string ToString()
        {
            return (_pid.ToString());
        }

        uint _id;
        uint _pid;
        string _type;
        string _language;
        bool _usageFlag;
        string _info;
        string _name;
        int _isScrambled;
        int _serviceType;
        int _isRunning;
        List<SLGSubstream> _substreams = new List<SLGSubstream>();
    }

    /// <summary>
    /// Describes basic information about output sub-stream.
    /// </summary>
    [Guid("F1322DA5-ACF0-4a27-BCAA-22FF063061B4")]
    [ProgId("SLGraphClient.SLGSubstream")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SLGSubstream
    {
        /// <summary>
        /// Builds a substream from explicit values, including the encoder settings string.
        /// </summary>
        internal SLGSubstream(uint pid, int streamInfo, string lang, int avrBitRate, string encoderConfig)
        {
            _pid = pid;
            _streamInfo = streamInfo;
            _language = lang;
            _averageBitRate = avrBitRate;
            _encodeConfig = encoderConfig;
        }

        internal SLGSubstream(XmlNode xmlSubstream)
        {
            // The four attribute reads have no null checks, and Convert throws on non-numeric
            // text. A malformed Substream element therefore throws out of this constructor and out
            // of SLGStream.LoadSubstreams.
            _pid = Convert.ToUInt32(XmlHelper.GetAttributeByName(xmlSubstream, XmlTags.PID).Value);
            _streamInfo = Convert.ToInt32(XmlHelper.GetAttributeByName(xmlSubstream, XmlTags.StreamInfo).Value);
            _language = XmlHelper.GetAttributeByName(xmlSubstream, XmlTags.Language).Value;
            _averageBitRate = Convert.ToInt32(XmlHelper.GetAttributeByName(xmlSubstream, XmlTags.AvrBitRate).Value);
            // Encoder settings are optional. A failure here leaves the empty string set by the
            // field initializer.
            try
            {
                _encodeConfig = XmlHelper.GetChildsXml(xmlSubstream, XmlTags.Settings);
            }
            catch
            { }
        }

        /// <summary>
        /// Copies only the PID. Language stays null, bit rate and stream info stay 0, and
        /// EncodeConfig stays empty.
        /// </summary>
        internal SLGSubstream(SLGSubstream subStream)
        {
            this._pid = subStream._pid;
        }

        /// <summary>
        /// Sub-stream language.
        /// </summary>
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        /// <summary>
        /// Sub-stream average bit rate.
        /// </summary>
        public int AverageBitRate
        {
            get
            {
                return _averageBitRate;
            }
            set
            {
                _averageBitRate = value;
            }
        }

        /// <summary>
        /// Sub-stream additional information.
        /// </summary>
        public int StreamInfo
        {
            get
            {
                return _streamInfo;
            }
            set
            {
                _streamInfo = value;
            }
        }

        /// <summary>
        /// Stream PID.
        /// </summary>
        public uint PID
        {
            get
            {
                return _pid;
            }
            set
            {
                _pid = value;
            }
        }

        /// <summary>
        /// Encoder settings.
        /// </summary>
        public string EncodeConfig
        {
            get
            {
                return _encodeConfig;
            }
            set
            {
                _encodeConfig = value;
            }
        }

        public override string ToString()
        {
            // Displays the PID in decimal, as SLGStream does.
            return (_pid.ToString());
        }

        string _language;
        int _averageBitRate;
        int _streamInfo;
        uint _pid;
        /// <summary>
        /// Empty unless a constructor supplies settings; GetChildsXml may still replace it with its
        /// own result.
        /// </summary>
        string _encodeConfig = string.Empty;
    }
}
