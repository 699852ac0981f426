/*
 * Mirrors one server's state for COM clients: its licences, own graphs, other graphs, input and
 * output device types, encoder types, splicer configuration and title engine configuration. Most
 * operations build a small XML Request document whose root attribute names the request kind,
 * serialize it, and pass it with this server's serialized identity to the shared scheduler's
 * ProcessRequest. Each reply is searched for a Result element, and its matching child elements
 * become cached objects. The enumerators only read those caches, so the matching Update method has
 * to run first. Public methods return 0 on success and a fixed failure code otherwise, swallowing
 * exceptions, while a shared ErrorInfo keeps the scheduler's last error for GetLastErrorInfo.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SLGraphClient.Configurators;

namespace SLGraphClient
{
    /// <summary>
    /// Exposed to COM without an automatic class interface, so clients reach it only through
    /// ISLGServer and ISLGSupportErrorInfo. The constructor is internal, so only code in this
    /// assembly can create instances.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("51BCD1FE-CB1E-4D32-B8D1-CB0E11A4890D")]
    [ProgId("SLGraphClient.SelreNix")]
    public class SLGServer : ISLGServer, ISLGSupportErrorInfo
    {
        /// <summary>
        /// Every request goes through this scheduler. It is also handed to each SLGGraph and used
        /// to find device configurators, the title engine translator, error strings and the
        /// culture.
        /// </summary>
        private SLGScheduler _scheduler = null;
        /// <summary>
        /// Serialized XML that identifies this server. It is built once in the constructor and sent
        /// as the first argument of every ProcessRequest call.
        /// </summary>
        private string _xmlObjString = null;

        private string _name = null;
        private string _address = null;
        /// <summary>
        /// Null until UpdateTitleEngines sets it. GetTitleEngineConfiguration may translate it
        /// before returning it.
        /// </summary>
        private string _titleEngineCfg = null;
        /// <summary>
        /// Null until UpdateSplicers finds a Splicer element. When the reply has several, the last
        /// one processed wins.
        /// </summary>
        private string _splicerCfg = null;
        /// <summary>
        /// Graph objects owned by this server. UpdateGraphs replaces the list wholesale,
        /// CreateGraph and LoadGraph append to it in place, and DeleteGraph removes from it in
        /// place.
        /// </summary>
        private List<SLGGraph> _graphs = new List<SLGGraph>();
        /// <summary>
        /// Holds only names taken from the ListOthersGraphs reply, not graph objects, so the only
        /// operation offered on them is deletion by name.
        /// </summary>
        private List<string> _othersGraphs = new List<string>();
        private List<SLGLicence> _licences = new List<SLGLicence>();
        /// <summary>
        /// Filled by UpdateInputDevices and searched by GetInputDeviceType.
        /// </summary>
        private List<SLGDeviceType> _inputDevicesTypes = new List<SLGDeviceType>();
        /// <summary>
        /// Filled by UpdateOutputDevices and searched by GetOutputDeviceType.
        /// </summary>
        private List<SLGDeviceType> _outputDevicesTypes = new List<SLGDeviceType>();
        /// <summary>
        /// Filled by UpdateEncodersTypes. Unlike the other caches, it is cleared and refilled in
        /// place rather than swapped for a new list.
        /// </summary>
        private List<SLGEncoderType> _encodersTypes = new List<SLGEncoderType>();

        /// <summary>
        /// Shared by every request this server makes. Most public operations clear it at the start,
        /// so GetLastErrorInfo reflects the latest call that reached the scheduler.
        /// </summary>
        private ErrorInfo _errorInfo = new ErrorInfo();

        /// <summary>
        /// Only stores the name, address and scheduler, and builds the identity document; nothing
        /// is sent to the scheduler yet. The root element and its single attribute both use
        /// XmlTags.Server, and the attribute value is the server name. For a server named A, every
        /// later request therefore carries that same one-element document with A as the attribute
        /// value.
        /// </summary>
        internal SLGServer(string name, string address, SLGScheduler scheduler)
        {
            _name = name;
            _address = address;
            _scheduler = scheduler;

            XmlDocument xml = new XmlDocument();
            XmlNode xmlRoot = xml.AppendChild(xml.CreateElement(XmlTags.Server));
            XmlHelper.AppendAttribute(xmlRoot, XmlTags.Server, name);
            _xmlObjString = XmlHelper.WriteToString(xml);
		}

		public string Name { get { return _name; } }
		public string Address { get { return _address; } }
        /// <summary>
        /// Returns the raw stored value. GetTitleEngineConfiguration is the variant that runs it
        /// through the scheduler's translator.
        /// </summary>
        internal string TitleEngineConfiguration { get { return _titleEngineCfg; } }
        internal string SplicerConfiguration { get { return _splicerCfg; } }

		#region Functions for user
        /// <summary>
        /// These generic enumerators walk whichever list object the field holds at the time of the
        /// call. An Update that swaps in a new list leaves an existing enumerator on the old list.
        /// Adding to or clearing a list in place, as CreateGraph, LoadGraph and UpdateEncodersTypes
        /// do, makes the next MoveNext on an existing enumerator throw, per List&lt;T&gt;
        /// versioning.
        /// </summary>
        public IEnumerator<SLGLicence> GetLicencesEnumerator() { return _licences.GetEnumerator(); }
        public IEnumerator<SLGGraph> GetGraphsEnumerator() { return _graphs.GetEnumerator(); }
        public IEnumerator<string> GetOthersGraphsEnumerator() { return _othersGraphs.GetEnumerator(); }
        public IEnumerator<SLGDeviceType> GetInputDevicesEnumenator() { return _inputDevicesTypes.GetEnumerator(); }
        public IEnumerator<SLGDeviceType> GetOutputDevicesEnumenator() { return _outputDevicesTypes.GetEnumerator(); }
        public IEnumerator<SLGEncoderType> GetEncodersTypesEnumenator() { return _encodersTypes.GetEnumerator(); }

        /// <summary>
        /// Linear scan with a case-insensitive name comparison. It returns the first match, or null
        /// if none is found or the cache has not been filled.
        /// </summary>
        internal SLGEncoderType GetEncoderTypeByName(String encoderType)
        {
            foreach (SLGEncoderType et in _encodersTypes)
            {
                if (String.Compare(et.Name, encoderType, true) == 0)
                {
                    return et;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as the name lookup, but on Id, still case-insensitive. For example, ids "Enc1"
        /// and "ENC1" are treated as the same encoder.
        /// </summary>
        public SLGEncoderType GetEncoderTypeById(String id)
        {
            foreach (SLGEncoderType et in _encodersTypes)
            {
                if (String.Compare(et.Id, id, true) == 0)
                {
                    return et;
                }
            }
            return null;
        }

        
        /// <summary>
        /// FilterName and DeviceType must match exactly; the == comparison is ordinal and
        /// case-sensitive. The subtype acts as a wildcard when either side is null or empty.
        /// Example: a stored subtype of null matches a request for "X", a stored "A" matches a
        /// request with an empty subtype, and a stored "A" is skipped for a request for "B". The
        /// first entry in list order wins, so the reply order from UpdateInputDevices decides ties.
        /// </summary>
        internal SLGDeviceType GetInputDeviceType(string filterName, string type, string subtype)
        {
            // An empty filter name or type returns null without scanning, so such a request can
            // never match an entry.
            if (_inputDevicesTypes == null || string.IsNullOrEmpty(filterName) || string.IsNullOrEmpty(type))
            {
                return null;
            }

            foreach (SLGDeviceType dt in _inputDevicesTypes)
            {
                if (dt.FilterName == filterName && dt.DeviceType == type)
                {
                    if (string.IsNullOrEmpty(dt.DeviceSubtype) || string.IsNullOrEmpty(subtype) || dt.DeviceSubtype == subtype)
                    {
                        return dt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same matching rules as GetInputDeviceType, applied to the output cache that
        /// UpdateOutputDevices fills.
        /// </summary>
        internal SLGDeviceType GetOutputDeviceType(string filterName, string type, string subtype)
        {
            if (_outputDevicesTypes == null || string.IsNullOrEmpty(filterName) || string.IsNullOrEmpty(type))
            {
                return null;
            }

            foreach (SLGDeviceType dt in _outputDevicesTypes)
            {
                if (dt.FilterName == filterName && dt.DeviceType == type)
                {
                    if (string.IsNullOrEmpty(dt.DeviceSubtype) || string.IsNullOrEmpty(subtype) || dt.DeviceSubtype == subtype)
                    {
                        return dt;
                    }
                }
            }
            return null;
        }


		/// <summary>
		/// Sends a ListLicences request. Every Licence element in the Result becomes an SLGLicence;
		/// the element name is compared case-insensitively, and text or comment nodes are skipped.
		/// The new list is built aside, so a failure at any step leaves the previous licences in
		/// place.
		/// </summary>
		public int UpdateLicences()
		{
            try
            {
                _errorInfo.Clear();
                
                XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.ListLicences);

                string strResult = "";
                string strRequest = XmlHelper.WriteToString(xmlRequest);
                // A false return means the scheduler refused or failed the request. _errorInfo was
                // passed along with it, and GetLastErrorInfo reads it afterwards.
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmlResult = new XmlDocument();
                // A malformed reply makes LoadXml throw. The catch below turns that into the
                // failure code.
                xmlResult.LoadXml(strResult);
                XmlNode xmlResultRoot = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if (xmlResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }

                List<SLGLicence> tmpLicences = new List<SLGLicence>();
                foreach (XmlNode node in xmlResultRoot.ChildNodes)
				{
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Licence, true) == 0)
					{
                        tmpLicences.Add(new SLGLicence(node));
					}
				}

                // The cache is replaced only once every element has been converted.
                _licences = tmpLicences;
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }
        /// <summary>
        /// Non-generic overload for COM callers. It always returns 0, even when the cache is empty.
        /// </summary>
        public int GetLicencesEnumerator(out IEnumerator licencesEnum) { licencesEnum = _licences.GetEnumerator(); return 0; }

		/// <summary>
		/// Existing graph objects are reused by case-insensitive name and refreshed through
		/// UpdateState, so references a client already holds stay current. New names get new
		/// SLGGraph objects, and graphs missing from the reply are dropped. Example: a cache of {A,
		/// B} and a reply of {a, C} yields {A (updated), C (new)}, and B leaves the cache.
		/// </summary>
		public int UpdateGraphs()
		{
            try
            {
                _errorInfo.Clear();
                
                XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.ListGraphs);

                string strResult = "";
                string strRequest = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }
                
                XmlDocument xmlResult = new XmlDocument();
                 xmlResult.LoadXml(strResult);
                XmlNode xmlResultRoot = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if (xmlResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }

                List<SLGGraph> tmpGraphs = new List<SLGGraph>();
                foreach (XmlNode node in xmlResultRoot.ChildNodes)
				{
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Graph, true) == 0)
					{

                        // A Graph element without a Name attribute throws here. The whole update
                        // then fails and the old cache stays untouched.
                        string name = XmlHelper.GetAttributeByName(node, XmlTags.Name).Value;
                        
                        SLGGraph graph;
                        // This lookup still searches the old _graphs, because the field is swapped
                        // only after the loop finishes.
                        if (GetGraphByName(name, out graph) != 0)
                        {
                            graph = new SLGGraph(node, _scheduler, this);
                        }
                        else
                        {
                            graph.UpdateState(node);
                        }

                        tmpGraphs.Add(graph);
					}
				}

                _graphs = tmpGraphs;
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }
        public int GetGraphsEnumerator(out IEnumerator graphsEnum) { graphsEnum = _graphs.GetEnumerator(); return 0; }

        /// <summary>
        /// Case-insensitive linear search that returns the first match. When no graph matches,
        /// graph stays null and the failure code is returned, so callers test against 0.
        /// </summary>
        public int GetGraphByName(string graphName, out SLGGraph graph)
	    {
            graph = null;
            try
            {
                foreach (SLGGraph gr in _graphs)
                {
                    if (String.Compare(gr.Name, graphName, true) == 0)
                    {
                        graph = gr;
                        return 0;
                    }
                }
            }
            catch { }
            return unchecked((int)0x80004005);
	    }

        /// <summary>
        /// Copies the template's configuration, sets the first Graph element's Name to graphName
        /// and removes its Id attribute, so the new graph does not reuse the template's id. The
        /// result is handed to LoadGraph, which does the repair, the request and the caching. If
        /// the template has no Graph element or no Name attribute, the lookup throws and the call
        /// fails.
        /// </summary>
        public int CreateGraph(string graphName, SLGGraphTemplate template, out SLGGraph graph)
        {
            graph = null;
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(template.Configuration);

                XmlNode xmlGraph = XmlHelper.GetFirtsElementByName(xml.ChildNodes, XmlTags.Graph);
                XmlHelper.GetAttributeByName(xmlGraph, XmlTags.Name).Value = graphName;

                XmlAttribute idAttr = XmlHelper.GetAttributeByName(xmlGraph, XmlTags.Id);
                xmlGraph.Attributes.Remove(idAttr);

                return LoadGraph(XmlHelper.WriteToString(xml), out graph);
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// Asks the scheduler to create an empty graph under this name, then wraps the first Graph
        /// element in the reply. If the reply has no Graph element, the loop ends and the method
        /// returns the failure code with graph left null.
        /// </summary>
        public int CreateGraph(string graphName, out SLGGraph graph)
	    {
            graph = null;
            try
            {
                _errorInfo.Clear();
                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.CreateGraph);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Name, graphName);

                string strResult = "";
                string strRequest = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }
                
                XmlDocument xmlResult = new XmlDocument();
                xmlResult.LoadXml(strResult);
                XmlNode xmlResultRoot = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if (xmlResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }

                foreach (XmlNode node in xmlResultRoot.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Graph, true) == 0)
                    {
                        graph = new SLGGraph(node, _scheduler, this);
                        // Appended in place, so the graph is cached without a full UpdateGraphs.
                        _graphs.Add(graph);
                        return 0;
                    }
                }
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// The graph must already be in the local cache, so graphs known only to the scheduler need
        /// an UpdateGraphs first. The lookup runs before the request, so unknown names never reach
        /// the scheduler. Both caches change only after the scheduler reports success.
        /// </summary>
        public int DeleteGraph(string graphName)
    	{
            try
            {
                _errorInfo.Clear();

                SLGGraph graph;
                if (GetGraphByName(graphName, out graph) != 0)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.DeleteGraph);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Name, graphName);

                string strResult = "";
                string strRequest = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                _graphs.Remove(graph);
                // Also detaches the graph from its task's graph list, so the task does not keep
                // pointing at a deleted graph.
                if (graph.Task != null)
                {
                   graph.Task.Graphs.Remove(graph);
                }

                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// Builds an SLGGraph from the caller's text and runs RepairComponents. It then serializes
        /// the graph back through GetXmlConfiguration, so the LoadGraph request carries the
        /// repaired form rather than the original text. The reply content is ignored; only success
        /// is checked. The out graph is already set when the request fails, so callers must test
        /// the return code rather than the graph.
        /// </summary>
        public int LoadGraph(string configuration, out SLGGraph graph)
	    {
            graph = null;
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlGraph = new XmlDocument();
                xmlGraph.LoadXml(configuration);
                XmlNode xmlGraphNode = XmlHelper.GetFirtsElementByName(xmlGraph.ChildNodes, XmlTags.Graph);
                if (xmlGraphNode == null)
                {
                    return unchecked((int)0x80004005);
                }
                
                graph = new SLGGraph(xmlGraphNode, _scheduler, this);
                graph.RepairComponents();

                String tmpConfiguration;
                graph.GetXmlConfiguration(out tmpConfiguration);
                
                // Reuses the same document object. LoadXml discards the caller's original content
                // and replaces it with the repaired configuration.
                xmlGraph.LoadXml(tmpConfiguration);
                xmlGraphNode = XmlHelper.GetFirtsElementByName(xmlGraph.ChildNodes, XmlTags.Graph);
                if (xmlGraphNode == null)
                {
                    return unchecked((int)0x80004005);
                }

                string resultStr = "";
                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.LoadGraph);
                // A new Graph element is created inside the request document and the repaired
                // node's content is copied into it. A node from one XmlDocument cannot be appended
                // directly to another.
                XmlHelper.CopyNode(xmlRequestNode.AppendChild(xmlRequest.CreateElement(XmlTags.Graph)), xmlGraphNode);

                String requestStr = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, requestStr, out resultStr, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                // The graph is cached only after the scheduler accepts it.
                _graphs.Add(graph);
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// Same repair, reserialize and request steps as LoadGraph, but the XML comes from a file
        /// through XmlDocument.Load. A missing file or malformed content throws and yields the
        /// failure code.
        /// </summary>
        public int LoadGraphFromFile(string fileName, out SLGGraph graph)
        {
            graph = null;
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlGraph = new XmlDocument();
                xmlGraph.Load(fileName);
                XmlNode xmlGraphNode = XmlHelper.GetFirtsElementByName(xmlGraph.ChildNodes, XmlTags.Graph);
                if (xmlGraphNode == null)
                {
                    return unchecked((int)0x80004005);
                }

                graph = new SLGGraph(xmlGraphNode, _scheduler, this);
                graph.RepairComponents();

                String tmpConfiguration;
                graph.GetXmlConfiguration(out tmpConfiguration);
                
                xmlGraph.LoadXml(tmpConfiguration);
                xmlGraphNode = XmlHelper.GetFirtsElementByName(xmlGraph.ChildNodes, XmlTags.Graph);
                if (xmlGraphNode == null)
                {
                    return unchecked((int)0x80004005);
                }

                string resultStr = "";
                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.LoadGraph);
                XmlHelper.CopyNode(xmlRequestNode.AppendChild(xmlRequest.CreateElement(XmlTags.Graph)), xmlGraphNode);

                String requestStr = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, requestStr, out resultStr, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                _graphs.Add(graph);
                return 0;
            }
            catch { }

            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// Sends ListOthersGraphs and collects the Name attribute of every Graph element. One Graph
        /// without a Name fails the whole update and keeps the previous list.
        /// </summary>
        public int UpdateOthersGraphs()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.ListOthersGraphs);

                string resultStr = "";
                string requestStr = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, requestStr, out resultStr, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmlResult = new XmlDocument();
                xmlResult.LoadXml(resultStr);
                List<string> listTmpGraphName = new List<string>();

                XmlNode xmlResultRoot = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if (xmlResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }
                foreach (XmlNode node in xmlResultRoot.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Graph, true) == 0)
                    {
                        XmlAttribute nameAttr = XmlHelper.GetAttributeByName(node, XmlTags.Name);
                        if (nameAttr == null)
                        {
                            return unchecked((int)0x80004005);
                        }
                        listTmpGraphName.Add(nameAttr.Value);
                    }
                }
                _othersGraphs = listTmpGraphName;
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        public int GetOthersGraphsEnumerator(out IEnumerator graphsEnum)
        { 
            graphsEnum = _othersGraphs.GetEnumerator(); 
            return 0; 
        }

        /// <summary>
        /// Only names from the last UpdateOthersGraphs are accepted. List&lt;string&gt;.Contains
        /// compares with ordinal, case-sensitive equality, unlike the case-insensitive
        /// GetGraphByName. For example, "Main" does not match a cached "main".
        /// </summary>
        public int DeleteOthersGraph(string graphName)
    	{
            try
            {
                _errorInfo.Clear();

                if (!_othersGraphs.Contains(graphName))
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRequestNode = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Request, XmlTags.DeleteOtherGraph);
                XmlHelper.AppendAttribute(xmlRequestNode, XmlTags.Name, graphName);

                string resultStr = "";
                string requestStr = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, requestStr, out resultStr, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }
                // Removed from the local list only after the scheduler succeeds.
                _othersGraphs.Remove(graphName);
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
    	}

        /// <summary>
        /// Each InputDevice element needs FilterName, DisplayName and TypeDevice attributes.
        /// Elements missing any of them are skipped silently rather than failing the update.
        /// SubtypeDevice and Configuration are optional and become null when absent. The new list
        /// replaces the cache only on full success.
        /// </summary>
        public int UpdateInputDevices()
        {
            try
            {
                _errorInfo.Clear();
                
                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.ListInputDevices);

                string strResult = "";
                string strRequest = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmlResult = new XmlDocument();
                xmlResult.LoadXml(strResult);
                List<SLGDeviceType> listTmpDevicesTypes = new List<SLGDeviceType>();

                XmlNode xmlResultRoot = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if (xmlResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }

                foreach (XmlNode node in xmlResultRoot.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.InputDevice, true) == 0)
                    {
                        XmlAttribute filterNameAttr = XmlHelper.GetAttributeByName(node, XmlTags.FilterName);
                        XmlAttribute displayNameAttr = XmlHelper.GetAttributeByName(node, XmlTags.DisplayName);
                        XmlAttribute typeDeviceAttr = XmlHelper.GetAttributeByName(node, XmlTags.TypeDevice);
                        XmlAttribute subtypeDeviceAttr = XmlHelper.GetAttributeByName(node, XmlTags.SubtypeDevice);

                        if (typeDeviceAttr != null && filterNameAttr != null && displayNameAttr != null)
                        {
                            string config = null;
                            XmlAttribute configAttr = XmlHelper.GetAttributeByName(node, XmlTags.Configuration);
                            if (configAttr != null)
                            {
                                config = configAttr.Value;
                            }

                            // The configurator comes from the scheduler's lookup by filter name
                            // and device type. Whatever it returns, including null, is stored in
                            // the device type.
                            DeviceConfigurator configurator = _scheduler.FindInputConfigurator(filterNameAttr.Value, typeDeviceAttr.Value);
                            listTmpDevicesTypes.Add(new SLGDeviceType(filterNameAttr.Value, displayNameAttr.Value, typeDeviceAttr.Value,
                                subtypeDeviceAttr == null ? null : subtypeDeviceAttr.Value, configurator, config));
                        }
                    }
                }
                _inputDevicesTypes = listTmpDevicesTypes;
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }
        public int GetInputDevicesEnumenator(out IEnumerator devicesEnum)
        { 
            devicesEnum = _inputDevicesTypes.GetEnumerator(); 
            return 0; 
        }


        /// <summary>
        /// Mirrors UpdateInputDevices for OutputDevice elements, with the configurator taken from
        /// the scheduler's output lookup.
        /// </summary>
        public int UpdateOutputDevices()
        {
            try
            {
                _errorInfo.Clear();
                
                XmlDocument xmlRequest = new XmlDocument();
                XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.ListOutputDevices);
                
                string strResult = "";
                string strRequest = XmlHelper.WriteToString(xmlRequest);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmlResult = new XmlDocument();
                xmlResult.LoadXml(strResult);
                List<SLGDeviceType> listTmpDevicesTypes = new List<SLGDeviceType>();

                XmlNode xmlResultRoot = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if (xmlResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }
                foreach (XmlNode node in xmlResultRoot.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
                    {
                        XmlAttribute filterNameAttr = XmlHelper.GetAttributeByName(node, XmlTags.FilterName);
                        XmlAttribute displayNameAttr = XmlHelper.GetAttributeByName(node, XmlTags.DisplayName);
                        XmlAttribute typeDeviceAttr = XmlHelper.GetAttributeByName(node, XmlTags.TypeDevice);
                        XmlAttribute subtypeDeviceAttr = XmlHelper.GetAttributeByName(node, XmlTags.SubtypeDevice);

                        if (typeDeviceAttr != null && filterNameAttr != null && displayNameAttr != null)
                        {
                            XmlAttribute configAttr = XmlHelper.GetAttributeByName(node, XmlTags.Configuration);
                            string config = null;
                            if (configAttr != null)
                            {
                                config = configAttr.Value;
                            }
                            
                            DeviceConfigurator configurator = _scheduler.FindOutputConfigurator(filterNameAttr.Value, typeDeviceAttr.Value);
                            listTmpDevicesTypes.Add(new SLGDeviceType(filterNameAttr.Value, displayNameAttr.Value, typeDeviceAttr.Value,
                                subtypeDeviceAttr == null ? null : subtypeDeviceAttr.Value, configurator, config));
                        }
                    }
                }
                _outputDevicesTypes = listTmpDevicesTypes;
                return 0;
            }
            catch{ }
            return unchecked((int)0x80004005);
        }
        public int GetOutputDevicesEnumenator(out IEnumerator devicesEnum)
        { 
            devicesEnum = _outputDevicesTypes.GetEnumerator(); 
            return 0; 
        }

        /// <summary>
        /// Returns the cached value without contacting the scheduler. The value is null until
        /// UpdateSplicers has found a Splicer element, and the method always returns 0.
        /// </summary>
        public int GetSplicerConfiguration(out string configuration)
        {
            configuration = _splicerCfg;
            return 0;
        }

        /// <summary>
        /// Each Splicer element overwrites _splicerCfg, so the last one in the reply wins. A reply
        /// with no Splicer element keeps the previous value and still returns 0. If a later Splicer
        /// element lacks Configuration, the call throws and fails, but any value assigned before
        /// that point stays.
        /// </summary>
        public int UpdateSplicers()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument receiveXmlDocument = new XmlDocument();
                XmlNode receiveXmlDocumentRoot = receiveXmlDocument.AppendChild(receiveXmlDocument.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(receiveXmlDocumentRoot, XmlTags.Request, XmlTags.ListSplicers);

                string strResult = String.Empty;
                string strRequest = XmlHelper.WriteToString(receiveXmlDocument);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument sendXmlDocument = new XmlDocument();
                sendXmlDocument.LoadXml(strResult);
                XmlNode sendXmlDocumentResultRoot = XmlHelper.GetFirtsElementByName(sendXmlDocument.ChildNodes, XmlTags.Result);
                if (sendXmlDocumentResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }
                
                foreach (XmlNode requestNode in sendXmlDocumentResultRoot.ChildNodes)
                {
                    if (requestNode.NodeType == XmlNodeType.Element && string.Compare(requestNode.Name, XmlTags.Splicer, true) == 0)
                    {
                        _splicerCfg = XmlHelper.GetAttributeByName(requestNode, XmlTags.Configuration).Value;
                    }
                }
                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// With no translator on the scheduler, the raw stored value is returned as is, and null
        /// stays null. Otherwise the translator's result is returned. The method always reports 0.
        /// </summary>
        public int GetTitleEngineConfiguration(out string configuration)
        {
            if (_scheduler.TitleEngineConfigurator == null)
            {
                configuration = _titleEngineCfg;
            }
            else
            {
                configuration = _scheduler.TitleEngineConfigurator.Translate(_titleEngineCfg);
            }
            return 0;
        }

        /// <summary>
        /// Makes no scheduler request. It only stores the fixed XmlTags.Videoprocessor value as the
        /// title engine configuration.
        /// </summary>
        public int UpdateTitleEngines()
        {
            try
            {
                _errorInfo.Clear();
                
                _titleEngineCfg = XmlTags.Videoprocessor;
                return 0;   
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        /// <summary>
        /// The cache is cleared before the request is sent. A failed request therefore leaves it
        /// empty, and a failure midway through the reply leaves it partly filled. Each
        /// SLGEncoderType receives this server along with its XML element.
        /// </summary>
        public int UpdateEncodersTypes()
        {
            try
            {
                _encodersTypes.Clear();
                XmlDocument receiveXmlDocument = new XmlDocument();
                XmlNode receiveXmlDocumentRoot = receiveXmlDocument.AppendChild(receiveXmlDocument.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(receiveXmlDocumentRoot, XmlTags.Request, XmlTags.ListEncoders);

                string strResult = String.Empty;
                string strRequest = XmlHelper.WriteToString(receiveXmlDocument);
                if (_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument sendXmlDocument = new XmlDocument();
                sendXmlDocument.LoadXml(strResult);
                XmlNode sendXmlDocumentResultRoot = XmlHelper.GetFirtsElementByName(sendXmlDocument.ChildNodes, XmlTags.Result);
                if (sendXmlDocumentResultRoot == null)
                {
                    return unchecked((int)0x80004005);
                }
                
                foreach (XmlNode requestNode in sendXmlDocumentResultRoot.ChildNodes)
                {
                    if (requestNode.NodeType == XmlNodeType.Element && string.Compare(requestNode.Name, XmlTags.Encoder, true) == 0)
                    {
                        _encodersTypes.Add(new SLGEncoderType(this, requestNode));
                    }
                }

                return 0;
            }
            catch { }
            return unchecked((int)0x80004005);
        }

        public int GetEncodersTypesEnumenator(out IEnumerator encoderEnum)
        { 
            encoderEnum = _encodersTypes.GetEnumerator();
            return 0; 
        }

        /// <summary>
        /// The code and details come straight from the shared ErrorInfo, and the description comes
        /// from the scheduler's lookup for that code. A code of 0 means no error was recorded,
        /// which gives the second return value.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details = _errorInfo.details;

            if (_errorInfo.code == 0)
            {
                return 1;//S_FALSE
            }
            return 0;//S_OK
        }
		#endregion
        
        #region Functions for internal call
        /// <summary>
        /// Sends a GetEncoderConfig request for one encoder id and returns the raw reply string
        /// unparsed. Unlike the public methods, it signals failure by throwing, so callers must
        /// catch.
        /// </summary>
        internal void getEncoderConfig(string id, out string result)
        {
            _errorInfo.Clear();
            XmlDocument requestXml = new XmlDocument();
            XmlNode requestXmlNode = requestXml.AppendChild(requestXml.CreateElement(XmlTags.Request));
            XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Request, XmlTags.GetEncoderConfig);
            XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Id, id);

            // The language attribute is added only when the scheduler has a culture set, and it
            // carries that culture's name, for example "en-US".
            if (_scheduler.CultureInfo != null)
            {
                XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Language, _scheduler.CultureInfo.Name);
            }

            string receiveStr = XmlHelper.WriteToString(requestXml);
            if (_scheduler.ProcessRequest(_xmlObjString, receiveStr, out result, _errorInfo) == false)
            {
                throw new Exception("Failed to process request.");
            }
        }

        /// <summary>
        /// Same pattern as getEncoderConfig, but names both the encoder and the preset. It likewise
        /// returns the unparsed reply and throws when the scheduler fails.
        /// </summary>
        internal void getEncoderPresetConfig(string encoder, string preset, out string result)
        {
            _errorInfo.Clear();
            XmlDocument requestXml = new XmlDocument();
            XmlNode requestXmlNode = requestXml.AppendChild(requestXml.CreateElement(XmlTags.Request));
            XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Request, XmlTags.GetEncoderPresetConfig);
            XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Encoder, encoder);
            XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Preset, preset);
            
            if (_scheduler.CultureInfo != null)
            {
                XmlHelper.AppendAttribute(requestXmlNode, XmlTags.Language, _scheduler.CultureInfo.Name);
            }

            string receiveStr = XmlHelper.WriteToString(requestXml);
            if (_scheduler.ProcessRequest(_xmlObjString, receiveStr, out result, _errorInfo) == false)
            {
                throw new Exception("Failed to process request.");
            }
        }
        #endregion

    }
}
