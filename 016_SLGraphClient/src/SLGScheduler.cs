/*
 * Client-side root object for a graph-scheduling service. Connect or ConnectWithException opens a
 * WCF client (a named pipe when the address resolves to this machine, WS HTTP otherwise), opens a
 * session, starts a background thread that refreshes it, and fetches the server list. Task
 * operations then send XML requests through ProcessRequest, addressed to the _xmlObjString root,
 * and mirror the replies in the local _tasks list. Initialize loads per-culture configurator
 * definitions from an XML file beside the executable, independently of any connection. Failures
 * are mostly caught and turned into HR codes, with the last error kept in _errorInfo for
 * GetLastErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.Threading;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using SLGraphClient.Configurators;

namespace SLGraphClient
{
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SLGraphClient.SLGScheduler")]
    [Guid("2C7F3855-8638-4167-9C10-01FB3B5C5D94")]
    public class SLGScheduler : ISLGScheduler, ISLGScheduler2, ISLGSupportErrorInfo
    {
        /// <summary>
        /// The same value is sent with OpenSession and with every UpdateSessionState refresh made
        /// by the checking thread.
        /// </summary>
        private const int           SecondsToDeath = 60;
        /// <summary>
        /// Null whenever not connected; IsConnected and ProcessRequest test it, and
        /// DisconnectInternal resets it.
        /// </summary>
        private SLGraphSchedulerClient _graphScheduler;
        /// <summary>
        /// Filled by OpenSession and sent with every request, every refresh and CloseSession.
        /// </summary>
        private Guid                _sessionId = Guid.Empty;
        private List<SLGServer>     _servers = new List<SLGServer>();
        private List<SLGTask>       _tasks = new List<SLGTask>();
        private SLGSchedule         _schedule;
        private Thread              _checkingThread;
        /// <summary>
        /// Signalled by DisconnectInternal to cut short the checking thread's wait, so the thread
        /// sees _bChecking cleared at once.
        /// </summary>
        private AutoResetEvent      _stopCheckEvent;
        /// <summary>
        /// Marked volatile because the checking thread reads it in its loop while connect and
        /// disconnect write it from the caller's thread.
        /// </summary>
        private volatile bool       _bChecking;
        private List<DeviceConfigurator> _inputsConfigurators = new List<DeviceConfigurator>();
        private List<DeviceConfigurator> _outputsConfigurators = new List<DeviceConfigurator>();
        private ComponentConfigurator _titleEngineConfigurator = null;
        /// <summary>
        /// A serialized document holding only an empty GraphScheduler element; it is passed as the
        /// target object of every scheduler-level request.
        /// </summary>
        private string              _xmlObjString;
        /// <summary>
        /// Taken only by Connect, ConnectWithException and Disconnect; the task methods and
        /// ProcessRequest run without it.
        /// </summary>
        private object              _connectionLock = new object();
        private CultureInfo         _cultureInfo;
        /// <summary>
        /// Holds the last error from Connect, ConnectWithException, UpdateTaskList, CreateTask or
        /// DeleteTask, and each of these clears it when it starts.
        /// </summary>
        private ErrorInfo           _errorInfo = new ErrorInfo();
        private MessagesCodes       _errorCodes = new MessagesCodes();

        /// <summary>
        /// Builds _xmlObjString once, so the stop event, the schedule and the request target all
        /// exist before any connect.
        /// </summary>
        public SLGScheduler()
        {
            _stopCheckEvent = new AutoResetEvent(false);
            _schedule = new SLGSchedule(this);

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement(XmlTags.GraphScheduler));
            _xmlObjString = XmlHelper.WriteToString(doc);
        }

        public SLGSchedule Schedule
        {
            get { return _schedule; }
        }

        public bool IsConnected
        {
            get { return _graphScheduler != null; }
        }

        internal CultureInfo CultureInfo
        {
            get { return _cultureInfo; }
        }

        public IEnumerator<SLGTask> GetTasksEnumerator()
        {
            return _tasks.GetEnumerator();
        }

        /// <summary>
        /// When not connected, returns false with code 0 and null details. When the service answers
        /// false, the code and details are parsed from the returned XML. When the call throws, code
        /// 0 and the exception message are recorded. result stays null unless the service call
        /// filled it.
        /// </summary>
        internal bool ProcessRequest(string obj, string request, out string result, ErrorInfo errorInfo)
        {
            result = null;
            if(_graphScheduler == null)
            {
                errorInfo.code = 0;
                errorInfo.details = null;
                return false;
            }

            try
            {
                bool bRes = _graphScheduler.ProcessRequest(out result, _sessionId, obj, request);
                if(!bRes)
                {
                    XmlHelper.GetErrorDescription(result, out errorInfo.code, out errorInfo.details);
                }
                return bRes;
            }
            catch(Exception e)
            {
                errorInfo.code = 0;
                errorInfo.details = e.Message;
            }
            return false;
        }

        /// <summary>
        /// Linear search on an exact, case-sensitive FilterName and Type; it returns the first
        /// match or null. The lists stay empty until Initialize has loaded them.
        /// </summary>
        internal DeviceConfigurator FindInputConfigurator(string filterName, string type)
        {
            foreach(DeviceConfigurator conf in _inputsConfigurators)
            {
                if(conf.FilterName == filterName && conf.Type == type)
                {
                    return conf;
                }
            }
            return null;
        }

        internal DeviceConfigurator FindOutputConfigurator(string filterName, string type)
        {
            foreach(DeviceConfigurator conf in _outputsConfigurators)
            {
                if(conf.FilterName == filterName && conf.Type == type)
                {
                    return conf;
                }
            }
            return null;
        }

        internal ComponentConfigurator TitleEngineConfigurator
        {
            get { return _titleEngineConfigurator; }
        }

        /// <summary>
        /// Thread entry point; it swallows any exception, so a failure inside the loop ends only
        /// this thread and not the process.
        /// </summary>
        private static void CheckingFunc(Object param)
        {
            try
            {
                SLGScheduler scheduler = param as SLGScheduler;
                if(scheduler == null)
                    return;

                scheduler.CheckingLoop();
            }
            catch
            {}
        }

        /// <summary>
        /// Runs until _bChecking is cleared, refreshing the session on each pass.
        /// </summary>
        private void CheckingLoop()
        {
            while(_bChecking)
            {
                int timeout = 6000;
                try
                {
                    // Errors from the refresh are ignored, including the one thrown once a
                    // disconnect has cleared the client, so the loop keeps going until it is told
                    // to stop.
                    _graphScheduler.UpdateSessionState(_sessionId, SecondsToDeath);
                }
                catch
                {}

                // Waits up to 6000 ms between refreshes; a Set from DisconnectInternal ends the
                // wait early so the while test runs at once.
                _stopCheckEvent.WaitOne(timeout);
            }
        }

        /// <summary>
        /// Clears the configurators, then refills them from a culture XML file. It returns 0 even
        /// when that file is missing or unreadable, which leaves them empty, and returns HR.E_FAIL
        /// only if building a configurator throws.
        /// </summary>
        public int Initialize(int lcid)
        {
            try
            {
                _inputsConfigurators.Clear();
                _outputsConfigurators.Clear();
                _titleEngineConfigurator = null;

                CultureInfo defaultCulture = new CultureInfo("en-US");

                XmlNode inputDevicesNode = null, outputDevicesNode = null, encoders = null, titleEngine = null;
                // When lcid equals the en-US LCID, no file is read at all, so every configurator
                // stays empty and _cultureInfo keeps whatever value it had before.
                if(defaultCulture.LCID != lcid)
                {
                    try
                    {
                        string xmlPath = null;
                        string modulePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                        try
                        {
                            // For lcid 1031 the culture name de-DE gives de-DE.xml in the
                            // executable's folder. An invalid lcid throws here; xmlPath then stays
                            // null, File.Exists returns false for it, and en-US.xml is used
                            // instead.
                            _cultureInfo = new CultureInfo(lcid);
                            xmlPath = Path.Combine(modulePath, _cultureInfo.Name + ".xml");
                        }
                        catch
                        {}
                        if(!File.Exists(xmlPath))
                        {
                            xmlPath = Path.Combine(modulePath, "en-US.xml");
                        }

                        XmlDocument configDoc = new XmlDocument();
                        configDoc.Load(xmlPath);
                        // Only the first Root element is examined, and within it only the first
                        // element of each section; a missing section leaves its node null and its
                        // list empty.
                        XmlNode root = XmlHelper.GetFirtsElementByName(configDoc.ChildNodes, XmlTags.Root);
                        if(root != null)
                        {
                            inputDevicesNode = XmlHelper.GetFirtsElementByName(root.ChildNodes, XmlTags.InputDevices);
                            outputDevicesNode = XmlHelper.GetFirtsElementByName(root.ChildNodes, XmlTags.OutputDevices);
                            encoders = XmlHelper.GetFirtsElementByName(root.ChildNodes, XmlTags.Encoders);
                            titleEngine = XmlHelper.GetFirtsElementByName(root.ChildNodes, XmlTags.TitleEngine);
                        }
                    }
                    catch
                    {}
                }

                if(inputDevicesNode != null)
                {
                    foreach(XmlNode xmlConfigurator in inputDevicesNode.ChildNodes)
                    {
                        // Child names are compared ignoring case, and non-element children and
                        // elements with other names are skipped.
                        if(xmlConfigurator.NodeType == XmlNodeType.Element && String.Compare(xmlConfigurator.Name, XmlTags.InputDevice, true) == 0)
                        {
                            _inputsConfigurators.Add(new DeviceConfigurator(xmlConfigurator));
                        }
                    }
                }

                if(outputDevicesNode != null)
                {
                    foreach(XmlNode xmlConfigurator in outputDevicesNode.ChildNodes)
                    {
                        if(xmlConfigurator.NodeType == XmlNodeType.Element && String.Compare(xmlConfigurator.Name, XmlTags.OutputDevice, true) == 0)
                        {
                            _outputsConfigurators.Add(new DeviceConfigurator(xmlConfigurator));
                        }
                    }
                }

                if(encoders != null)
                {
                    // Records the first MPEG2 encoder element and the first AVC encoder element,
                    // and breaks out of the scan as soon as both have been found.
                    XmlNode firstMpeg2 = null, firstAVC = null;
                    foreach(XmlNode xmlConfigurator in encoders.ChildNodes)
                    {
                        if(xmlConfigurator.NodeType == XmlNodeType.Element && String.Compare(xmlConfigurator.Name, XmlTags.Encoder, true) == 0)
                        {
                            XmlAttribute typeAttr = XmlHelper.GetAttributeByName(xmlConfigurator, XmlTags.Type);
                            if(typeAttr != null)
                            {
                                if(firstMpeg2 == null && String.Compare(typeAttr.Value, XmlTags.MPEG2, true) == 0)
                                {
                                    firstMpeg2 = xmlConfigurator;
                                    if(firstAVC != null)
                                        break;
                                }
                                else if(firstAVC == null && String.Compare(typeAttr.Value, XmlTags.AVC, true) == 0)
                                {
                                    firstAVC = xmlConfigurator;
                                    if(firstMpeg2 != null)
                                        break;
                                }
                            }
                        }
                    }
                }

                if(titleEngine != null)
                {
                    _titleEngineConfigurator = new ComponentConfigurator(titleEngine);
                }

                return 0;
            }
            catch
            {}
            return HR.E_FAIL;
        }

        #region ISLGScheduler Members

        /// <summary>
        /// Follows the same connection sequence as Connect, but any exception disconnects and is
        /// rethrown to the caller instead of being shown. A failed server-list request returns
        /// HR.E_FAIL with _errorInfo set.
        /// </summary>
        public int ConnectWithException(string address)
        {
            try
            {
                _errorInfo.Clear();
                lock(_connectionLock)
                {
                    // Any earlier connection, session and checking thread are torn down before a
                    // new connection is made.
                    DisconnectInternal();
                    _servers.Clear();
                    // Both host names come from DNS, and a host that DNS can't resolve throws
                    // here. If the address resolves to this machine's own name, compared ignoring
                    // case, the local named-pipe endpoint is used.
                    var serverHostName = Dns.GetHostEntry(GetHostPart(address)).HostName;
                    var thisHostName = Dns.GetHostEntry("").HostName;
                    if (String.Compare(serverHostName, thisHostName, true) == 0)
                    {
                        address = @"net.pipe://" + GetHostPart(address) + @"/SLGraphScheduler";
                        _graphScheduler = new SLGraphSchedulerClient("NetNamedPipeBinding_ISLGraphScheduler", address);
                    }
                    else
                    {
                        if (!address.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase))
                        {
                            address = Uri.UriSchemeHttp + Uri.SchemeDelimiter + address;
                        }
                        string s = address.Substring(7);
                        int port = s.IndexOf(':');
                        int path = s.IndexOf('/');
                        if (port < 0 || (path >= 0 && path < port))
                        {
                            if (path >= 0)
                            {
                                address = address.Substring(0, 7 + path) + ":8732" + address.Substring(7 + path);
                            }
                            else
                            {
                                address += ":8732";
                            }
                        }

                        address += @"/SLGraphScheduler";
                        _graphScheduler = new SLGraphSchedulerClient("WSHttpBinding_ISLGraphScheduler", address);
                    }
                    // The session is opened before the checking thread starts, because that thread
                    // sends _sessionId with its first refresh right away.
                    _graphScheduler.OpenSession(out _sessionId, SecondsToDeath);

                    _bChecking = true;
                    // It is a background thread, so it doesn't keep the process alive;
                    // CheckingFunc receives this instance as its parameter.
                    _checkingThread = new Thread(CheckingFunc) { IsBackground = true };
                    _checkingThread.Start(this);

                    XmlDocument doc = new XmlDocument();
                    XmlHelper.AppendAttribute(doc.AppendChild(doc.CreateElement(XmlTags.Request)),
                        XmlTags.Request, XmlTags.ListServers);

                    string result = "";
                    string request = XmlHelper.WriteToString(doc);
                    // Asks the service for the server list; a failure returns HR.E_FAIL with the
                    // reason in _errorInfo.
                    if (!ProcessRequest(_xmlObjString, request, out result, _errorInfo))
                        return HR.E_FAIL;

                    // if success parse resulted xml
                    XmlDocument resultDoc = new XmlDocument();
                    resultDoc.LoadXml(result);
                    // Only Server elements under a Result element that carry both a name and an
                    // address become SLGServer entries; all others are skipped.
                    foreach(XmlNode resultNode in resultDoc.ChildNodes)
                    {
                        if(resultNode.NodeType == XmlNodeType.Element && String.Compare(resultNode.Name, XmlTags.Result, true) == 0)
                        {
                            foreach(XmlNode serverNode in resultNode.ChildNodes)
                            {
                                if(serverNode.NodeType == XmlNodeType.Element && String.Compare(serverNode.Name, XmlTags.Server, true) == 0)
                                {
                                    XmlAttribute nameAttr = XmlHelper.GetAttributeByName(serverNode, XmlTags.Name);
                                    XmlAttribute addressAttr = XmlHelper.GetAttributeByName(serverNode, XmlTags.Address);
                                    if(nameAttr != null && addressAttr != null)
                                    {
                                        _servers.Add(new SLGServer(nameAttr.Value, addressAttr.Value, this));
                                    }
                                }
                            }
                        }
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                // Tears down whatever part of the connection had been made before the exception is
                // passed on.
                DisconnectInternal();
                throw;
            }

        }

        /// <summary>
        /// Reports errors in a message box and turns them into HR.E_FAIL instead of throwing them.
        /// </summary>
        public int Connect(string address)
        {
            try
            {
                _errorInfo.Clear();
                lock (_connectionLock)
                {
                    DisconnectInternal();
                    _servers.Clear();
                    var serverHostName = Dns.GetHostEntry(GetHostPart(address)).HostName;
                    var thisHostName = Dns.GetHostEntry("").HostName;
                    if (String.Compare(serverHostName, thisHostName, true) == 0)
                    {
                        address = @"net.pipe://" + GetHostPart(address) + @"/SLGraphScheduler";
                        _graphScheduler = new SLGraphSchedulerClient("NetNamedPipeBinding_ISLGraphScheduler", address);
                    }
                    else
                    {
                        if (!address.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase))
                        {
                            address = Uri.UriSchemeHttp + Uri.SchemeDelimiter + address;
                        }
                        string s = address.Substring(7);
                        int port = s.IndexOf(':');
                        int path = s.IndexOf('/');
                        if (port < 0 || (path >= 0 && path < port))
                        {
                            if (path >= 0)
                            {
                                address = address.Substring(0, 7 + path) + ":8732" + address.Substring(7 + path);
                            }
                            else
                            {
                                address += ":8732";
                            }
                        }

                        address += @"/SLGraphScheduler";
                        _graphScheduler = new SLGraphSchedulerClient("WSHttpBinding_ISLGraphScheduler", address);
                    }
                    _graphScheduler.OpenSession(out _sessionId, SecondsToDeath);

                    _bChecking = true;
                    _checkingThread = new Thread(CheckingFunc) { IsBackground = true };
                    _checkingThread.Start(this);

                    XmlDocument doc = new XmlDocument();
                    XmlHelper.AppendAttribute(doc.AppendChild(doc.CreateElement(XmlTags.Request)),
                        XmlTags.Request, XmlTags.ListServers);

                    string result = "";
                    string request = XmlHelper.WriteToString(doc);
                    if (!ProcessRequest(_xmlObjString, request, out result, _errorInfo))
                        return HR.E_FAIL;

                    // if success parse resulted xml
                    XmlDocument resultDoc = new XmlDocument();
                    resultDoc.LoadXml(result);
                    foreach (XmlNode resultNode in resultDoc.ChildNodes)
                    {
                        if (resultNode.NodeType == XmlNodeType.Element && String.Compare(resultNode.Name, XmlTags.Result, true) == 0)
                        {
                            foreach (XmlNode serverNode in resultNode.ChildNodes)
                            {
                                if (serverNode.NodeType == XmlNodeType.Element && String.Compare(serverNode.Name, XmlTags.Server, true) == 0)
                                {
                                    XmlAttribute nameAttr = XmlHelper.GetAttributeByName(serverNode, XmlTags.Name);
                                    XmlAttribute addressAttr = XmlHelper.GetAttributeByName(serverNode, XmlTags.Address);
                                    if (nameAttr != null && addressAttr != null)
                                    {
                                        _servers.Add(new SLGServer(nameAttr.Value, addressAttr.Value, this));
                                    }
                                }
                            }
                        }
                    }
                    return 0;
                }
            }
            catch (EndpointNotFoundException)
            {
                // An unreachable endpoint gets this fixed message, and any other exception shows
                // its own text; both paths disconnect before HR.E_FAIL is returned.
                MessageBox.Show("Unable to connect to SLGraphScheduler service. Please check that service is running", @"SLGraphScheduler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DisconnectInternal();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, @"SLGraphScheduler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DisconnectInternal();
            }
            return HR.E_FAIL;
        }

        /// <summary>
        /// Takes the connection lock, so it can't interleave with a connect that is in progress.
        /// </summary>
        public int Disconnect()
        {
            lock(_connectionLock)
            {
                DisconnectInternal();
            }
            return HR.S_OK;
        }

        /// <summary>
        /// Hands back an enumerator over the live list; a later connect or disconnect clears that
        /// list, after which the enumerator's MoveNext throws.
        /// </summary>
        public int GetServersEnumerator(out System.Collections.IEnumerator serversEnum)
        {
            serversEnum = _servers.GetEnumerator();
            return HR.S_OK;
        }

        /// <summary>
        /// Matches the name exactly and with case, unlike GetTask.
        /// </summary>
        public int GetServer(string serverName, out SLGServer server)
        {
            server = null;
            try
            {
                foreach(SLGServer s in _servers)
                {
                    if(s.Name == serverName)
                    {
                        server = s;
                        return HR.S_OK;
                    }
                }
            }
            catch
            {
            }
            return HR.E_FAIL;
        }

        /// <summary>
        /// Clears the local list first, so any failure leaves it empty. Each Task element becomes
        /// an SLGTask, which then loads its own graphs through UpdateGraphsList.
        /// </summary>
        public int UpdateTaskList()
        {
            try
            {
                _errorInfo.Clear();
                _tasks.Clear();

                XmlDocument doc = new XmlDocument();
                XmlHelper.AppendAttribute(doc.AppendChild(doc.CreateElement(XmlTags.Request)),
                    XmlTags.Request, XmlTags.ListTasks);

                string result = "";
                string request = XmlHelper.WriteToString(doc);
                if(!ProcessRequest(_xmlObjString, request, out result, _errorInfo))
                    return HR.E_FAIL;

                // if success parse resulted xml
                XmlDocument resultDoc = new XmlDocument();
                resultDoc.LoadXml(result);
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(resultDoc.ChildNodes, XmlTags.Result);
                if(resultNode == null)
                    return HR.E_FAIL;

                foreach(XmlNode taskNode in resultNode.ChildNodes)
                {
                    if(taskNode.NodeType == XmlNodeType.Element && String.Compare(taskNode.Name, XmlTags.Task, true) == 0)
                    {
                        SLGTask task = new SLGTask(taskNode, this);
                        _tasks.Add(task);

                        // Runs after the task is already in _tasks, so a throw here keeps the
                        // earlier tasks and this one, drops the later ones, and returns HR.E_FAIL.
                        task.UpdateGraphsList();
                    }
                }

                return HR.S_OK;
            }
            catch
            {}
            return HR.E_FAIL;
        }

        /// <summary>
        /// Asks the service to create the task and builds the local SLGTask from the Task element
        /// in its reply; task stays null on every failure path.
        /// </summary>
        public int CreateTask(string taskName, out SLGTask task)
        {
            task = null;
            try
            {
                _errorInfo.Clear();
                XmlDocument doc = new XmlDocument();
                XmlNode nodeTask = doc.AppendChild(doc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(nodeTask, XmlTags.Request, XmlTags.CreateTask);
                XmlHelper.AppendAttribute(nodeTask, XmlTags.Name, taskName);

                string result = "";
                string request = XmlHelper.WriteToString(doc);
                if(!ProcessRequest(_xmlObjString, request, out result, _errorInfo))
                    return HR.E_FAIL;

                // if success parse resulted xml
                XmlDocument resultDoc = new XmlDocument();
                resultDoc.LoadXml(result);
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(resultDoc.ChildNodes, XmlTags.Result);
                if(resultNode == null)
                    return HR.E_FAIL;

                XmlNode taskNode = XmlHelper.GetFirtsElementByName(resultNode.ChildNodes, XmlTags.Task);
                if(taskNode == null)
                    return HR.E_FAIL;

                task = new SLGTask(taskNode, this);
                _tasks.Add(task);

                return HR.S_OK;
            }
            catch
            {}
            return HR.E_FAIL;
        }

        /// <summary>
        /// The task must already be in the local list before the server delete is sent, and local
        /// cleanup happens only after the server reports success.
        /// </summary>
        public int DeleteTask(string taskName)
        {
            try
            {
                _errorInfo.Clear();
                SLGTask task;
                if(GetTask(taskName, out task) != HR.S_OK)
                    return HR.E_FAIL;

                XmlDocument doc = new XmlDocument();
                XmlNode node = doc.AppendChild(doc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(node, XmlTags.Request, XmlTags.DeleteTask);
                XmlHelper.AppendAttribute(node, XmlTags.Name, taskName);

                string result = "";
                string request = XmlHelper.WriteToString(doc);
                if(!ProcessRequest(_xmlObjString, request, out result, _errorInfo))
                    return HR.E_FAIL;

                // remove task from schedule
                _schedule.RemoveAllTasks(task);

                // set 'null' task for every graph involved in task
                IEnumerator<SLGGraph> graphEnum = task.GetGraphsEnumerator();
                // Each graph of the task has its task reference cleared before the task is removed
                // from the list.
                graphEnum.Reset();
                while(graphEnum.MoveNext())
                {
                    graphEnum.Current.SetTask(null);
                }

                _tasks.Remove(task);

                return HR.S_OK;
            }
            catch
            {
            }
            return HR.E_FAIL;
        }

        public int GetTasksEnumerator(out System.Collections.IEnumerator tasksEnum)
        {
            tasksEnum = _tasks.GetEnumerator();
            return HR.S_OK;
        }

        /// <summary>
        /// Matches the name ignoring case and returns the first such task.
        /// </summary>
        public int GetTask(string taskName, out SLGTask task)
        {
            task = null;
            try
            {
                foreach(SLGTask t in _tasks)
                {
                    if(String.Compare(t.Name, taskName, true) == 0)
                    {
                        task = t;
                        return HR.S_OK;
                    }
                }
            }
            catch
            {
            }
            return HR.E_FAIL;
        }

        #endregion

        /// <summary>
        /// Works whether or not a connection exists: it stops the checking thread without waiting
        /// for it, closes the session and the client, and clears the server list.
        /// </summary>
        private void DisconnectInternal()
        {
            _bChecking = false;
            _stopCheckEvent.Set();
            // The thread is not joined; it ends on its own once it wakes and reads _bChecking.
            _checkingThread = null;

            if(_graphScheduler != null)
            {
                try
                {
                    // CloseSession goes first because it needs the client still open; errors from
                    // either call are ignored so the client reference is always dropped.
                    _graphScheduler.CloseSession(_sessionId);
                    _graphScheduler.Close();
                }
                catch
                {}
                _graphScheduler = null;
            }
            _servers.Clear();
        }

        /// <summary>
        /// The host name of an address that may carry the http scheme, a port or a path.
        /// </summary>
        private static string GetHostPart(string address)
        {
            string host = address;
            string prefix = Uri.UriSchemeHttp + Uri.SchemeDelimiter;
            if (host.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                host = host.Substring(prefix.Length);
            int end = host.IndexOfAny(new char[] { ':', '/' });
            return end >= 0 ? host.Substring(0, end) : host;
        }

        internal string GetErrorString(int errorCode)
        {
            return _errorCodes.GetMessageString(errorCode);
        }

        #region ISLGSupportErrorInfo Members

        /// <summary>
        /// Returns HR.S_FALSE when the recorded code is 0. Failures from not being connected and
        /// from thrown exceptions also record 0, so they report S_FALSE too, with details only in
        /// the exception case.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code = _errorInfo.code;
            description = GetErrorString(_errorInfo.code);
            details = _errorInfo.details;
            if(_errorInfo.code == 0)
                return HR.S_FALSE;
            return HR.S_OK;
        }

        #endregion
    }
}
