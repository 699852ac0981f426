/*
 * Client-side proxy, exposed to COM, for one input device of a graph. It mirrors the device's
 * name, type, configuration and input programs, and forwards each change to the server as an XML
 * request. Both constructors fill the fields and then build _xmlObjString, the XML that names this
 * device in every call to the scheduler's ProcessRequest, so it exists before any request method
 * runs. Each request method clears _errorInfo, writes one Request element and sends it. It updates
 * the local fields or the _inputPrograms list only when the server accepts, so local state follows
 * the server. Failures and exceptions come back as HRESULT codes, with details readable through
 * GetLastErrorInfo.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using SLGraphClient.Configurators;


namespace SLGraphClient
{
    [System.Runtime.InteropServices.ProgId("SLGraphClient.SLGInputDevice")]
    [System.Runtime.InteropServices.Guid("2D147E5C-8AF7-4062-A22D-793E34B66385")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class SLGInputDevice : ISLGInputDevice, ISLGSupportErrorInfo, ISLGComponent
    {        
        /// <summary>
        /// Builds a device whose type and configuration the caller already supplies, so it is
        /// marked initialized at once; it starts with an empty program list.
        /// </summary>
        internal SLGInputDevice(SLGScheduler scheduler, SLGGraph graph, string name, string id, SLGDeviceType type, string configuration)
        {
            _scheduler      = scheduler;
            _graph          = graph;
            _name           = name;
            _id             = id;
            _type           = type;
            _configuration  = configuration;
            _isInitialized  = true;
            UpdateBriefInfo();
            UpdateObjectString(/*recursive=*/false);
        }

        /// <summary>
        /// Rebuilds a device from its XML description. The Id attribute is read without a null
        /// check, so it must be present. DisplayName is optional; without it the default name in
        /// the field initializer is kept.
        /// </summary>
        internal SLGInputDevice(SLGGraph graph, XmlNode xmlInputDevice)
        {
            _graph      = graph;
            _scheduler  = graph.Scheduler;

            _id         = XmlHelper.GetAttributeByName(xmlInputDevice, XmlTags.Id).Value;
            
            XmlAttribute attribute = XmlHelper.GetAttributeByName(xmlInputDevice, XmlTags.DisplayName);
            if(attribute != null)
                _name = attribute.Value;

            XmlAttribute atrFilter   = XmlHelper.GetAttributeByName(xmlInputDevice, XmlTags.FilterName);
            XmlAttribute atrType     = XmlHelper.GetAttributeByName(xmlInputDevice, XmlTags.TypeDevice);
            XmlAttribute atrSubtype  = XmlHelper.GetAttributeByName(xmlInputDevice, XmlTags.SubtypeDevice);
           
            // The type is looked up on the server only when both the filter and type attributes
            // exist; the subtype is optional and passed as null when absent. Otherwise _type stays
            // null.
            if(atrFilter != null && atrType != null)
                _type = graph.Server.GetInputDeviceType(atrFilter.Value, atrType.Value, atrSubtype != null? atrSubtype.Value : null);
                
            // _isInitialized stays false unless a type was resolved and the configuration is
            // usable: Settings children were present, or there were none and the type's default
            // configuration is empty. Example: a known type with no Settings and a non-empty
            // default takes that default but stays uninitialized; an unknown type always stays
            // uninitialized.
            _configuration = XmlHelper.GetChildsXml(xmlInputDevice, XmlTags.Settings);
            if(_type != null)
            {
                if(String.IsNullOrEmpty(_configuration))
                {
                    _configuration = _type.Configuration;
                    if(String.IsNullOrEmpty(_type.Configuration))
                        _isInitialized = true;
                }
                else
                    _isInitialized = true;
            }

            // Only element children whose name matches XmlTags.InputProgram, compared
            // case-insensitively, become input programs; text, comments and other elements are
            // skipped.
            foreach(XmlNode child in xmlInputDevice.ChildNodes)
            {
                if(child.NodeType == XmlNodeType.Element && String.Compare(child.Name, XmlTags.InputProgram, true) == 0)
                {
                    _inputPrograms.Add(new SLGInputProgram(this, child));
                }
            }

            // The brief info and the object string read the fields set above, so they run last.
            UpdateBriefInfo();
            UpdateObjectString(/*recursive=*/false);
        }

        /// <summary>
        /// Rebuilds the identity XML sent with each request: an InputDevice element carrying the
        /// device id plus the graph and server names. It has to run again whenever any of those
        /// change. With bRecursive true, each input program also rebuilds its own string.
        /// </summary>
        internal void UpdateObjectString(bool bRecursive)
        {
            XmlDocument xmlObject = new XmlDocument();
            XmlNode     obj       = xmlObject.AppendChild(xmlObject.CreateElement(XmlTags.InputDevice));

            XmlHelper.AppendAttribute(obj, XmlTags.Id,       _id);
            XmlHelper.AppendAttribute(obj, XmlTags.Graph,    _graph.Name);
            XmlHelper.AppendAttribute(obj, XmlTags.Server,   _graph.Server.Name);

            _xmlObjString = XmlHelper.WriteToString(xmlObject);

            if(bRecursive)
            {
                foreach(SLGInputProgram program in _inputPrograms)
                    program.UpdateObjectString(/*recursive=*/true);
            }
        }

        /// <summary>
        /// Builds the multi-line text returned by BriefInfo. The name is always included. When the
        /// type is known, the type's display name follows, then a configuration summary from the
        /// type's configurator or, lacking one, from the neutral formatter. Example: name "Cam1"
        /// with an unknown type gives just "Name: Cam1". SetConfiguration and UpdateConfiguration
        /// call it again after changing the fields it reads.
        /// </summary>
        private void UpdateBriefInfo()
        {
            _briefInfo = "Name: " + _name;
            
            if(_type != null)
            {
                _briefInfo += "\nType: " + _type.DisplayName;
                if(_type.Configurator != null)
                    _briefInfo += "\n" + _type.Configurator.GetBriefInfo(_configuration);
                else
                    _briefInfo += "\n" + ComponentConfigurator.GetNeutralBriefInfo(_configuration);
            }
        }

        #region ISLGInputDevice Members

        public SLGGraph Graph
		{  
			get 
			{
				return _graph;
			}
		}

        internal string Id
        {
            get
            {
                return _id;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }

        public SLGDeviceType DeviceType
        {
            get
            {
                return _type;
            }
        }

		public bool IsInitialized 
		{
			get 
			{
				return _isInitialized;
			}
		}

        public string BriefInfo
        {
            get
            {
                return _briefInfo;
            }
        }

        /// <summary>
        /// True only for the one device the graph currently records as clock source. The check is
        /// by reference, and SetClocks on any device of the graph moves it.
        /// </summary>
        public bool HasClocks
		{  
			get 
			{
				return (_graph.DeviceWithClocks == this);
			}
		}
        /// <summary>
        /// Enumerates the live program list, so adding or removing programs during enumeration
        /// invalidates the enumerator.
        /// </summary>
        public IEnumerator<SLGInputProgram> GetInputProgramsEnumerator()
		{  
            return _inputPrograms.GetEnumerator();
		}

        #endregion

        #region Public methods

        public override string ToString()
        {
            return _name;
        }
        #endregion

        #region Internals methods

        /// <summary>
        /// Lets the type fix the stored configuration in place. When the type reports a change, the
        /// fixed configuration is pushed to the server with the current name and type.
        /// _isInitialized is left false afterwards whatever SetConfiguration returns, since
        /// SetConfiguration sets it true on success. Any exception is swallowed.
        /// </summary>
        internal void RepairConfiguration()
        {
            try
            {
                if(_type != null && _type.RepairConfiguration(ref _configuration))
                {
                    _isInitialized = false;
                    SetConfiguration(_name, _type, _configuration);
                    _isInitialized = false;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Members from ISLGSupportErrorInfo

        /// <summary>
        /// Returns the code and details recorded by the last request, with the description looked
        /// up from the scheduler. The return value is 1 when no error code is recorded and 0
        /// otherwise.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code        = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details     = _errorInfo.details;

            return (_errorInfo.code == 0)? 1 : 0;
        }
        #endregion
        
        #region ISLGInputDevice Members
        
        /// <summary>
        /// Gives the configuration in the form the type's configurator produces when the type has
        /// one, otherwise the stored text unchanged. When the type is unknown it returns E_FAIL
        /// with a null result.
        /// </summary>
        public int GetConfiguration(out string configuration)
        {
            configuration = null;
            if(_type == null)
                return unchecked((int)0x80004005); //E_FAIL;

            if(_type.Configurator == null)
            {
                configuration = _configuration;
            }
            else
            {
                if (_type.Configurator != null)
                    configuration = _type.Configurator.Translate(_configuration);
            }
            return 0; //S_OK
        }

        /// <summary>
        /// Sends display name, type and configuration to the server in one SetConfiguration
        /// request. A null name or type is left out of the request and stays unchanged locally. The
        /// configuration is converted to neutral form against the new type's default, or against
        /// the current type's default when deviceType is null. If both are null, that conversion
        /// throws and the call returns E_FAIL. Local fields change only after the server accepts.
        /// </summary>
        public int SetConfiguration(string displayName, SLGDeviceType deviceType, string configuration)
        {
            try
            {
                _errorInfo.Clear();

                // A null configuration becomes empty text, so a neutral configuration is always
                // computed and sent.
                if(configuration == null)
                    configuration = "";
                
                XmlDocument xmlRequest       = new XmlDocument();
                XmlNode     xmlGetRequest    = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));

                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Request,         XmlTags.SetConfiguration);

                if(displayName != null)
                    XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.DisplayName, displayName);

                if(deviceType != null)
                {
                    XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.FilterName,    deviceType.FilterName);
                    XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.TypeDevice,    deviceType.DeviceType);
                    XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.SubtypeDevice, deviceType.DeviceSubtype);
                }

                string neutralConfiguration = null;
                if(configuration != null)
                {
                    neutralConfiguration = ComponentConfigurator.TranslateToNeutral((deviceType != null)? deviceType.Configuration : _type.Configuration, configuration);
                    XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Configuration, neutralConfiguration);
                }
                
                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                {
                    if(displayName != null)
                        _name          = displayName;
                    // A different type object resets every input program to uninitialized; passing
                    // the current type object leaves them alone.
                    if(deviceType != null && _type != deviceType)
                    {
                        _type = deviceType;
                        foreach(SLGInputProgram prog in _inputPrograms)
                        prog.SetUninitialized(null);
                    }
                    if(neutralConfiguration != null)
                        _configuration = neutralConfiguration;

                    // Any accepted request, whatever its arguments, marks the device initialized.
                    _isInitialized = true;
                    UpdateBriefInfo();
                    return 0; //S_OK
                }
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }

        /// <summary>
        /// Fetches the configuration from the server and stores the Configuration attribute of the
        /// reply's Result element as is. A failed request, malformed reply XML, or a missing Result
        /// or attribute all give E_FAIL and leave the stored configuration unchanged.
        /// </summary>
        public int UpdateConfiguration()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlRequest     = new XmlDocument();
                XmlNode     xmlGetRequest  = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));

                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Request, XmlTags.GetConfiguration);

                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(!_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                    return unchecked((int)0x80004005); //E_FAIL;
            
                XmlDocument xmlResult     = new XmlDocument();
                xmlResult.LoadXml(strResult);

                XmlNode     xmlReply      = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if(xmlReply == null)
                    return unchecked((int)0x80004005); //E_FAIL;

                XmlAttribute attrConfiguration = XmlHelper.GetAttributeByName(xmlReply, XmlTags.Configuration);
                if(attrConfiguration == null)
                    return unchecked((int)0x80004005); //E_FAIL;

                _configuration = attrConfiguration.Value;

                UpdateBriefInfo();
                return 0; //S_OK;
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }

        /// <summary>
        /// Asks the server for statistics and returns the Statistics attribute text of the reply's
        /// Result element; statistics stays null on any failure.
        /// </summary>
        public int GetStatistics(out string statistics)
        {
            statistics = null;
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlRequest     = new XmlDocument();
                XmlNode     xmlGetRequest  = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(xmlGetRequest,  XmlTags.Request, XmlTags.GetStatistics);

                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(!_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                    return unchecked((int)0x80004005); //E_FAIL;
            
                XmlDocument xmlResult = new XmlDocument();
                xmlResult.LoadXml(strResult);

                XmlNode     xmlReply  = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
                if(xmlReply == null)
                    return unchecked((int)0x80004005); //E_FAIL;

                XmlAttribute attrStatistics = XmlHelper.GetAttributeByName(xmlReply, XmlTags.Statistics);
                if(attrStatistics == null)
                    return unchecked((int)0x80004005); //E_FAIL;

                statistics = attrStatistics.Value;
                return 0; //S_OK
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }

        #endregion

        #region ISLGInputDevice Members

        /// <summary>
        /// COM-facing form of the typed enumerator above; it walks the same live list.
        /// </summary>
        public int GetInputProgramsEnumerator(out System.Collections.IEnumerator progEnum)
        {  
            progEnum = _inputPrograms.GetEnumerator();
            return 0; // S_OK
        }

        #endregion

        #region ISLGInputDevice Members

        /// <summary>
        /// Asks the server to add the program at index of this device's source, sending one Stream
        /// element per stream of that source program. A stream is marked used only if its PID
        /// appears in pids, taking the flag at the same position in usageFlags; the first match
        /// wins. Example: pids {100, 200} with usageFlags {true, false} marks PID 100 used and PID
        /// 200 unused, and an unlisted PID 300 is also unused. An unknown index returns
        /// E_INVALIDARG before anything is sent.
        /// </summary>
        public int AddInputProgram(string name, uint index, uint[] pids, bool[] usageFlags, out SLGInputProgram program)
        {
            program = null;

            try
            {
                _errorInfo.Clear();

                SLGProgram sourceProgram = _graph.GetInputProgram(this, index); 
                if(sourceProgram == null)
                    return unchecked((int)0x80070057); //E_INVALIDARG

                XmlDocument xmlRequest     = new XmlDocument();
                XmlNode     xmlGetRequest  = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));

                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Request,          XmlTags.AddProgram);
                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Name,             name);
                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Number,           index.ToString());

                IEnumerator<SLGStream> streamEnumerator = sourceProgram.GetStreamsEnumerator();
                streamEnumerator.Reset();

                while(streamEnumerator.MoveNext())
                {
                    bool use = false;
                    // usageFlags must be at least as long as pids. A PID that matches at a
                    // position beyond its end throws, and the call returns E_FAIL.
                    for(int i = 0; i < pids.Length; i++)
                    {
                        if(pids[i] == streamEnumerator.Current.PID)
                        {
                            use = usageFlags[i];
                            break;
                        }
                    }
                    
                    XmlNode xmlStream = xmlGetRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Stream));
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.PID,           streamEnumerator.Current.PID.ToString());
                    if(streamEnumerator.Current.MajorType != null)
                        XmlHelper.AppendAttribute(xmlStream, XmlTags.Type,          streamEnumerator.Current.MajorType);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Use,           use ? "1" : "0");
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Name,          streamEnumerator.Current.Name);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.IsScrambled,   streamEnumerator.Current.IsScrambled.ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.IsRunning,     streamEnumerator.Current.IsRunning.ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.ServiceType,   streamEnumerator.Current.ServiceType.ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Language,      streamEnumerator.Current.Language);
                }
                
                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                {
                    // The request document is reused to parse the reply. The new program is built
                    // from the InputProgram element inside Result and only then added to the local
                    // list.
                    xmlRequest.LoadXml(strResult);

                    XmlNode     xmlReply  = XmlHelper.GetFirtsElementByName(xmlRequest.ChildNodes, XmlTags.Result);
                    if(xmlReply == null)
                        return unchecked((int)0x80004005); //E_FAIL;
                    

                    XmlNode     xmlProgram = XmlHelper.GetFirtsElementByName(xmlReply.ChildNodes, XmlTags.InputProgram);
                    if(xmlProgram == null)
                        return unchecked((int)0x80004005); //E_FAIL;

                    program = new SLGInputProgram(this, xmlProgram);
                    _inputPrograms.Add(program);
                    return 0; //S_OK;
                }
            }
            catch
            {
            }

            return unchecked((int)0x80004005); //E_FAIL;
        }

        /// <summary>
        /// Sends the same request as the overload above, but the streams and their use flags come
        /// from settings rather than from the source program. The source program is still looked
        /// up, so an unknown settings.Index gives E_INVALIDARG.
        /// </summary>
        public int AddInputProgram(SLGInputProgramSettings settings, out SLGInputProgram inputProgram)
        {
            inputProgram = null;
            try
            {
                _errorInfo.Clear();
                
                SLGProgram sourceProgram = _graph.GetInputProgram(this, settings.Index); 
                if(sourceProgram == null)
                    return unchecked((int)0x80070057); //E_INVALIDARG

                XmlDocument xmlRequest     = new XmlDocument();
                XmlNode     xmlGetRequest  = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));

                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Request,          XmlTags.AddProgram);
                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Name,             settings.Name);
                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Number,           settings.Index.ToString());
                
                IEnumerator<SLGStream> enumerator = settings.GetStreamsEnumerator();
                enumerator.Reset();

                while(enumerator.MoveNext())
                {
                    SLGStream   stream    = enumerator.Current;
                    XmlNode     xmlStream = xmlGetRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Stream));

                    XmlHelper.AppendAttribute(xmlStream, XmlTags.PID,           stream.PID.ToString());
                    if(stream.MajorType != null)
                        XmlHelper.AppendAttribute(xmlStream, XmlTags.Type,          stream.MajorType);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Use,           stream.UsageFlag ? "1" : "0");
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Language,      stream.Language);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Name,          stream.Name);
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.IsScrambled,   stream.IsScrambled.ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.IsRunning,     stream.IsRunning.ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.ServiceType,   stream.ServiceType.ToString());
                    XmlHelper.AppendAttribute(xmlStream, XmlTags.Language,      stream.Language);
                }

                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                {
                    xmlRequest.LoadXml(strResult);

                    XmlNode     xmlReply  = XmlHelper.GetFirtsElementByName(xmlRequest.ChildNodes, XmlTags.Result);
                    if(xmlReply == null)
                        return unchecked((int)0x80004005); //E_FAIL;
                    

                    XmlNode     xmlProgram = XmlHelper.GetFirtsElementByName(xmlReply.ChildNodes, XmlTags.InputProgram);
                    if(xmlProgram == null)
                        return unchecked((int)0x80004005); //E_FAIL;

                    inputProgram = new SLGInputProgram(this, xmlProgram);
                    _inputPrograms.Add(inputProgram);
                    return 0; //S_OK;
                }
            }
            catch
            {
            }

            return unchecked((int)0x80004005); //E_FAIL;
        }
        #endregion
        
        #region ISLGInputDevice Members

        /// <summary>
        /// Removes a program that belongs to this device; one not in the list gives E_FAIL without
        /// any request. After the server agrees, the program's output programs are dropped locally
        /// first, then the program leaves the list.
        /// </summary>
        public int RemoveInputProgram(SLGInputProgram program)
        {
            try
            {
                _errorInfo.Clear();

                if(!_inputPrograms.Contains(program))
                    return unchecked((int)0x80004005); //E_FAIL;

                XmlDocument xmlRequest     = new XmlDocument();
                XmlNode     xmlGetRequest  = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));

                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Request, XmlTags.RemoveProgram);
                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Id, program.Id);

                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                {
                    program.RemoveOutputProgramsLocal();
                    _inputPrograms.Remove(program);
                    return 0; //S_OK;
                }
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }
        #endregion

        #region ISLGInputDevice Members

        /// <summary>
        /// Makes this device the graph's clock source on the server and then records it in the
        /// graph, so HasClocks turns false for the previous holder.
        /// </summary>
        public int SetClocks()
        {  
            try
            {
                _errorInfo.Clear();
                
                XmlDocument xmlRequest     = new XmlDocument();
                XmlNode     xmlGetRequest  = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));

                XmlHelper.AppendAttribute(xmlGetRequest, XmlTags.Request, XmlTags.SetClocks);

                string strResult   = "";
                string strRequest  = XmlHelper.WriteToString(xmlRequest);
                if(_scheduler.ProcessRequest(_xmlObjString, strRequest, out strResult, _errorInfo))
                {
                    _graph.DeviceWithClocks = this;
                    return 0; //S_OK;
                }
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }
		
		#endregion

        #region Export methods

        /// <summary>
        /// Writes the stored configuration to fileName as the children of an InputDevice root
        /// element. The root is tagged with the filter name and device type when the type is known;
        /// the subtype is not written. The configuration must be well-formed XML content for
        /// LoadXml; if it is not, or if saving fails, E_FAIL is returned.
        /// </summary>
        public int ExportConfiguration(string fileName)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><InputDevice>" + _configuration + "</InputDevice>");
                if(_type != null)
                {
                    XmlHelper.AppendAttribute(xml.DocumentElement, XmlTags.FilterName, _type.FilterName);
                    XmlHelper.AppendAttribute(xml.DocumentElement, XmlTags.TypeDevice, _type.DeviceType);
                }
                
                xml.Save(fileName);

                return 0; //S_OK;
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }
        #endregion

        #region Internal members

        /// <summary>
        /// These change the local list only; no request is sent to the server.
        /// </summary>
        internal void RemoveInputProgramLocal(SLGInputProgram inputProgram)
        {
            _inputPrograms.Remove(inputProgram);
        }
        internal void AddInputProgramLocal(SLGInputProgram inputProgram)
        {
            _inputPrograms.Add(inputProgram);
        }
        
        /// <summary>
        /// Passes outputDevice to each input program so that each drops its matching output
        /// programs locally.
        /// </summary>
        internal void RemoveOutputProgramsLocal(SLGOutputDevice outputDevice)
        {
            foreach(SLGInputProgram program in _inputPrograms)
            {
                program.RemoveOutputProgramsLocal(outputDevice);
            }
        }

        internal void RemoveOutputProgramsLocal()
        {
            foreach(SLGInputProgram program in _inputPrograms)
            {
                program.RemoveOutputProgramsLocal();
            }
        }

        /// <summary>
        /// Finds the input program under which outputProgram sits. For each program it checks the
        /// program itself, then its encoders, then its splicers, then its title engines together
        /// with their encoders. Returns the first match, or null.
        /// </summary>
        internal SLGInputProgram GetInputProgram(SLGOutputProgram outputProgram)
        {
            foreach(SLGInputProgram program in _inputPrograms)
            {
                if(program.ContainsOutputProgram(outputProgram))
                    return program;
                
                IEnumerator<SLGEncoder> encoderEnum = program.GetEncodersEnumerator();
                encoderEnum.Reset();
                while(encoderEnum.MoveNext())
                {
                    if(encoderEnum.Current.ContainsOutputProgram(outputProgram))
                        return program;
                }
                
                IEnumerator<SLGSplicer> splicerEnum = program.GetSplicersEnumerator();
                splicerEnum.Reset();
                while(splicerEnum.MoveNext())
                {
                    if(splicerEnum.Current.ContainsOutputProgram(outputProgram))
                        return program;
                }
                
                IEnumerator<SLGTitleEngine> titleEngineEnum = program.GetTitleEnginesEnumerator();
                titleEngineEnum.Reset();
                while(titleEngineEnum.MoveNext())
                {
                    if(titleEngineEnum.Current.ContainsOutputProgram(outputProgram))
                        return program;

                    encoderEnum = titleEngineEnum.Current.GetEncodersEnumerator();
                    encoderEnum.Reset();
                    while(encoderEnum.MoveNext())
                    {
                        if(encoderEnum.Current.ContainsOutputProgram(outputProgram))
                            return program;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first input program whose ContainsTitleEngine accepts titleEngine, or null.
        /// </summary>
        internal SLGInputProgram GetInputProgram(SLGTitleEngine titleEngine)
        {
            foreach(SLGInputProgram program in _inputPrograms)
            {
                if(program.ContainsTitleEngine(titleEngine))
                    return program;
            }

            return null;
        }

        /// <summary>
        /// Looks for encoder directly under each program and then under that program's title
        /// engines; null when no program holds it.
        /// </summary>
        internal SLGInputProgram GetInputProgram(SLGEncoder encoder)
        {
            foreach(SLGInputProgram program in _inputPrograms)
            {
                if(program.ContainsEncoder(encoder))
                    return program;
                
                IEnumerator<SLGTitleEngine> titleEngineEnum = program.GetTitleEnginesEnumerator();
                titleEngineEnum.Reset();
                while(titleEngineEnum.MoveNext())
                {
                    if(titleEngineEnum.Current.ContainsEncoder(encoder))
                        return program;
                }
            }

            return null;
        }

        /// <summary>
        /// Only splicers held directly by a program are checked; null when none matches.
        /// </summary>
        internal SLGInputProgram GetInputProgram(SLGSplicer splicer)
        {
            foreach(SLGInputProgram program in _inputPrograms)
            {
                if(program.ContainsSplicer(splicer))
                    return program;
            }

            return null;
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Configuration text as last set, fetched from the server, or taken from the type default.
        /// </summary>
        private string                  _configuration;
        private SLGScheduler            _scheduler;
        /// <summary>
        /// Identity XML from UpdateObjectString, passed to every ProcessRequest call.
        /// </summary>
        private string                  _xmlObjString;
        /// <summary>
        /// Filled by ProcessRequest and cleared at the start of each request; the same instance is
        /// kept for the device's lifetime.
        /// </summary>
        private ErrorInfo               _errorInfo  = new ErrorInfo();

        private SLGGraph                _graph;
        /// <summary>
        /// Kept when the device XML has no DisplayName.
        /// </summary>
        private string                  _name       = "Input Device";
        private string                  _id;
        /// <summary>
        /// Null when the type could not be resolved from the XML; GetConfiguration then fails.
        /// </summary>
        private SLGDeviceType           _type;
        private bool                    _isInitialized;

        private List<SLGInputProgram>   _inputPrograms = new List<SLGInputProgram>();

        private string                  _briefInfo;
		
		#endregion
    }
}
