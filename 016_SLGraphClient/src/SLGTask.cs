/*
 * Represents a named task on a scheduler and the graphs assigned to it. The constructor builds it
 * from a Task XML element, resolving each listed graph through the scheduler's servers. Renaming,
 * listing, adding and removing graphs, and setting dependencies each follow the same steps. They
 * build a Request XML document and send it via _scheduler.ProcessRequest together with
 * _xmlObjString, which names this task. Local state changes only after ProcessRequest succeeds.
 * Failures return 0x80004005 (the COM E_FAIL HRESULT), while success returns 0. Error details go
 * into _errorInfo, which most operations clear first and GetLastErrorInfo reads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace SLGraphClient
{
    /// <summary>
    /// The COM registration follows the same pattern as SLGScheduleTask, so COM clients use
    /// ISLGTask and ISLGSupportErrorInfo.
    /// </summary>
    [System.Runtime.InteropServices.Guid("8D78696A-EE6E-42ba-95AA-DD3A5A067901")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ProgId("SLGraphClient.SLGTask")]
    public class SLGTask : ISLGTask, ISLGSupportErrorInfo
    {
        /// <summary>
        /// Used to resolve servers by name, to send every request and to turn error codes into
        /// text.
        /// </summary>
        private SLGScheduler _scheduler;
        private String _xmlObjString;
        private String _name;
        /// <summary>
        /// Filled by ProcessRequest on failure. Every public operation except the two
        /// GetGraphsEnumerator overloads and GetLastErrorInfo clears it first.
        /// </summary>
        private ErrorInfo _errorInfo = new ErrorInfo();
        /// <summary>
        /// Stays Stopped unless the element's State attribute equals Running, compared ignoring
        /// case.
        /// </summary>
        private SLGTaskState _state = SLGTaskState.Stopped;
        private List<SLGGraph> _graphs = new List<SLGGraph>();
        /// <summary>
        /// The Name attribute is read without a null check, so the element must carry it.
        /// </summary>
        internal SLGTask(XmlNode xmlTask, SLGScheduler scheduler)
        {	
            _scheduler = scheduler;
            _name = XmlHelper.GetAttributeByName(xmlTask, XmlTags.Name).Value;
            XmlAttribute xa = XmlHelper.GetAttributeByName(xmlTask, XmlTags.State);
            if(xa != null && String.Compare(xa.Value, XmlTags.Running, true) == 0)
                _state = SLGTaskState.Running;

            _graphs.Clear();
			// The foreach casts each child to XmlElement, so the Task element is expected to
			// contain only element children; the checks below then keep Graph elements.
			foreach(XmlElement xeGraph in xmlTask.ChildNodes)
			{
				if(xeGraph.NodeType == XmlNodeType.Element && String.Compare(xeGraph.Name, XmlTags.Graph, true) == 0)
				{
	                XmlAttribute xa1 = XmlHelper.GetAttributeByName(xeGraph, XmlTags.Server);
	                SLGServer server;
	                SLGGraph graph;
	                // A graph that has no Server attribute, or whose server or name lookup returns
	                // nonzero, is skipped without any error being recorded.
	                if(xa1 != null && scheduler.GetServer(xa1.Value, out  server) == 0 && 
	                    server.GetGraphByName(XmlHelper.GetAttributeByName(xeGraph, XmlTags.Name).Value, out graph) == 0)
	                {
	                    _graphs.Add(graph);
	                    // The back link makes graph.Task point here; AddGraph and RemoveGraph
	                    // decide ownership from it.
	                    graph.SetTask(this);
	                }
	            }    
			}
            // This is the identifying XML, a Task element with a Task attribute holding the name,
            // that goes with every request. It is rebuilt when SetConfiguration changes _name.
            XmlDocument xmlDoc = new XmlDocument();
            XmlHelper.AppendAttribute(xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Task)), XmlTags.Task, _name);
            
            _xmlObjString = XmlHelper.WriteToString(xmlDoc);
        }

        public String Name { get { return _name; }}
        public SLGTaskState State { get { return _state; }}
        internal List<SLGGraph> Graphs { get { return _graphs; } }

        /// <summary>
        /// Enumerates the live list, so an operation that changes _graphs, such as
        /// UpdateGraphsList, invalidates an enumerator already in use.
        /// </summary>
        public IEnumerator<SLGGraph> GetGraphsEnumerator()
        {
            return _graphs.GetEnumerator();
        }

        /// <summary>
        /// Matches both graph name and server name, ignoring case, among this task's graphs only;
        /// returns null when none match.
        /// </summary>
        private SLGGraph GetGraphById(String graphName, String serverName)
        {
            foreach (SLGGraph g in _graphs)
            {
                if (String.Compare(graphName, g.Name, true) == 0 && String.Compare(serverName, g.Server.Name, true) == 0)
                    return g;
            }

            return null;
        }

        // Sets new name of the task
        // Returns error code

        public int SetConfiguration(String taskName)
        {
            // Any exception thrown while the request is built or sent is swallowed and reported as
            // 0x80004005 at the end.
            try
            {
                _errorInfo.Clear();
                String respond = "";
                XmlDocument xmlDoc1 = new XmlDocument();
                XmlNode xmlNode = xmlDoc1.AppendChild(xmlDoc1.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlNode, XmlTags.Request, XmlTags.SetConfiguration);
                XmlHelper.AppendAttribute(xmlNode, XmlTags.Name, taskName);

                String requestString = XmlHelper.WriteToString(xmlDoc1);
              
                // to get error code 
                if (_scheduler.ProcessRequest(_xmlObjString, requestString, out respond, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                // The name and the identifying XML change only after the server accepted the
                // rename, so later requests are sent under the new name.
                _name = taskName;
                XmlDocument xmlDoc = new XmlDocument();
                XmlHelper.AppendAttribute(xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Task)), XmlTags.Task, _name);
                _xmlObjString = XmlHelper.WriteToString(xmlDoc);

                return 0;
            }
            catch
            {
            }
            
            return unchecked((int)0x80004005);

        }

        // Returns enumerator
        public int GetGraphsEnumerator(out IEnumerator graphEnum)
        {
            // Non-generic form of the enumerator for COM callers; it always returns 0.
            graphEnum = _graphs.GetEnumerator();
            return 0;
        }

        // Updates the list of the Graphs in this SLGTask
        public int UpdateGraphsList()
        {
            try
            {
                _errorInfo.Clear();
                // The graphs are detached and the list is emptied before the request is sent, so a
                // failed request or an exception leaves the task with no graphs.
                foreach (SLGGraph g in _graphs)
                {
                    g.SetTask(null);
                    g.GraphDependencies.Clear();
                }
                _graphs.Clear();
                String respond = "";
                XmlDocument xmlDoc1 = new XmlDocument();
                XmlNode xmlns = xmlDoc1.AppendChild(xmlDoc1.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlns, XmlTags.Request, XmlTags.ListGraphs);

                String requestString = XmlHelper.WriteToString(xmlDoc1);
              
                if (_scheduler.ProcessRequest(_xmlObjString, requestString, out respond, _errorInfo) == false)
                {
                    return unchecked((int)0x80004005);
                }

                XmlDocument xmldoc = new XmlDocument();
                // A malformed response throws here, and the exception is caught and turned into
                // 0x80004005.
                xmldoc.LoadXml(respond);

                // The response must contain a Result element; without one the task keeps the empty
                // graph list.
                XmlNode xmlNode = XmlHelper.GetFirtsElementByName(xmldoc.ChildNodes, XmlTags.Result);
                if (xmlNode == null)
                    return unchecked((int)0x80004005);


				// Two passes are needed: this one collects every graph of the task, so that the
				// second pass can resolve a dependency on a graph listed later in the response.
				foreach (XmlNode xn in xmlNode.ChildNodes)
                {
                    if (xn.NodeType == XmlNodeType.Element && String.Compare(xn.Name, XmlTags.Graph, true) == 0)
                    {
                        XmlAttribute xa = XmlHelper.GetAttributeByName(xn, XmlTags.Server);
                        SLGServer server;
                        SLGGraph graph;
                        if (xa != null && _scheduler.GetServer(xa.Value, out server) == 0 && 
                            server.GetGraphByName(XmlHelper.GetAttributeByName(xn, XmlTags.Name).Value, out graph) == 0)
                        {
                            _graphs.Add(graph);
                            graph.SetTask(this);
                        }
                    }
                }

				// Second pass: attaches each graph's Dependency children, looked up through
				// GetGraphById among the graphs just collected.
				foreach (XmlNode xn in xmlNode.ChildNodes)
                {
                    if (xn.NodeType == XmlNodeType.Element && String.Compare(xn.Name, XmlTags.Graph, true) == 0)
					{
	                    XmlAttribute xaName = XmlHelper.GetAttributeByName(xn, XmlTags.Name);
						XmlAttribute xaServer = XmlHelper.GetAttributeByName(xn, XmlTags.Server);
						if (xaName != null && xaServer!= null)
						{
							SLGGraph graph = GetGraphById(xaName.Value, xaServer.Value);
							if(graph != null)
							{
						        foreach(XmlNode dependencyNode in xn.ChildNodes)
						        {
						        	if (dependencyNode.NodeType == XmlNodeType.Element && String.Compare(dependencyNode.Name, XmlTags.Dependecy, true) == 0)
						        	{
										XmlAttribute xaDepName = XmlHelper.GetAttributeByName(dependencyNode, XmlTags.Graph);
										// xaServer is reused here for the dependency's Server
										// attribute; the outer graph was already resolved, so its
										// own value is no longer needed.
										xaServer= XmlHelper.GetAttributeByName(dependencyNode, XmlTags.Server);
										if (xaDepName != null && xaServer!= null)
										{
											SLGGraph depGraph = GetGraphById(xaDepName.Value, xaServer.Value);
											// A dependency naming a graph outside this task, or
											// the graph itself, is dropped. It is also added only
											// when both IsDependant calls return nonzero.
											if(depGraph != null && depGraph != graph && graph.IsDependant(depGraph, false) != 0 && depGraph.IsDependant(graph, true) != 0)
											{
												graph.GraphDependencies.Add(depGraph);
											}
										}
						        	}
						        }
							}
						}
					}						        		
				}

                return 0;
            }
            catch
            {
            }
            
            return unchecked((int)0x80004005);
        }

        // Add SLGGraph to the list of graphs included in this SLGTask
        // error code - if SLGGraph is not found on server or currently 
        // included in another SLGTask
        public int AddGraph(SLGGraph graph)
        {
            _errorInfo.Clear();
            // Rejects a graph already linked to any task, this one included, so AddGraph never
            // adds a graph already attached to a task.
            if (graph == null || graph.Task != null)
            {
                return unchecked((int)0x80004005);
            }

            XmlDocument xmlDocument = new XmlDocument();
            XmlNode xmlNode = xmlDocument.AppendChild(xmlDocument.CreateElement(XmlTags.Request));

            XmlHelper.AppendAttribute(xmlNode, XmlTags.Request, XmlTags.AddGraph);
            XmlHelper.AppendAttribute(xmlNode, XmlTags.Name, graph.Name);
            XmlHelper.AppendAttribute(xmlNode, XmlTags.Server, graph.Server.Name);

            String respond = "";      

            String requestString = XmlHelper.WriteToString(xmlDocument);
          
            // to get error code 
            if (_scheduler.ProcessRequest(_xmlObjString, requestString, out respond, _errorInfo) == false)
            {
                return unchecked((int)0x80004005);
            }
                        
            // The local list and the back link change only after the server accepted the request.
            _graphs.Add(graph);
            graph.SetTask(this);

            return 0;
        }
       
        // Remove SLGGraph from the list of graphs included in this SLGTask
        // Error code if SLGGraph is not included
        public int RemoveGraph(SLGGraph graph)
        {
            _errorInfo.Clear();
            // Ownership is checked by comparing task names, ignoring case, not by reference.
            if (graph == null || graph.Task == null || String.Compare(_name, graph.Task.Name, true) != 0)
            {
                return unchecked((int)0x80004005);
            }

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));

            XmlHelper.AppendAttribute(xmlNode, XmlTags.Request, XmlTags.RemoveGraph);
            XmlHelper.AppendAttribute(xmlNode, XmlTags.Name, graph.Name);
            XmlHelper.AppendAttribute(xmlNode, XmlTags.Server, graph.Server.Name);

            String respond = "";
            String requestString = XmlHelper.WriteToString(xmlDoc);
          
            // to get error code 
            if (_scheduler.ProcessRequest(_xmlObjString, requestString, out  respond, _errorInfo) == false)
            {
                return unchecked((int)0x80004005);
            }
            // The removed graph is first taken out of every other graph's dependency list, and
            // then its own dependencies are cleared. This way no graph left in the task depends on
            // it.
            foreach (SLGGraph g in _graphs)
            {
                g.GraphDependencies.Remove(graph);
            }
            _graphs.Remove(graph);
            graph.SetTask(null);
            graph.GraphDependencies.Clear();

            return 0;
        }

        // Sets the graphs on which "graph" must depend
        public int SetGraphDependencies(SLGGraph graph, SLGGraph[] dependencies)
        {
            _errorInfo.Clear();
            // Only the array itself is checked: its elements are not tested for null or for
            // belonging to this task. A null element would throw at g.Name, and this method has no
            // try block.
            if (graph == null || graph.Task == null || String.Compare(_name, graph.Task.Name, true) != 0 || dependencies == null)
            {
                return unchecked((int)0x80004005);
            }

            String respond = "";

            //Constructing XMLDocument
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));

            XmlHelper.AppendAttribute(xmlNode, XmlTags.Request, XmlTags.SetGraphDependencies);
            XmlHelper.AppendAttribute(xmlNode, XmlTags.Graph, graph.Name);
            XmlHelper.AppendAttribute(xmlNode, XmlTags.Server, graph.Server.Name);
            foreach (SLGGraph g in dependencies)
            {
                XmlNode xmlNodeForDependency = xmlNode.AppendChild(xmlDoc.CreateElement(XmlTags.Dependecy));
                XmlHelper.AppendAttribute(xmlNodeForDependency, XmlTags.Graph, g.Name);
                XmlHelper.AppendAttribute(xmlNodeForDependency, XmlTags.Server, g.Server.Name);
            }

            // The request is serialized through a StringWriter here instead of
            // XmlHelper.WriteToString, which the other operations use.
            StringWriter sw = new StringWriter();
            xmlDoc.Save(sw);

            String requestString = sw.ToString();         
          
            // to get error code 
            if (_scheduler.ProcessRequest(_xmlObjString, requestString, out  respond, _errorInfo) == false)
            {
                return unchecked((int)0x80004005);
            }
           
            // Replaces the whole dependency list with the array's graphs, in array order; the
            // graph's dependencies change only after server success.
            graph.GraphDependencies.Clear();
            graph.GraphDependencies.AddRange(dependencies);

            return 0;
        }

        // Returns 1 if there is no error info, otherwise 0
        public int GetLastErrorInfo(
            out int code,
            out String description,
            out String details)
        {
            // The description comes from the scheduler's mapping of the stored code. Reading does
            // not clear _errorInfo, so repeated calls return the same values until the next
            // operation clears it.
            code = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details = _errorInfo.details;
            return _errorInfo.code == 0 ? 1 : 0;
        }
    }
}
