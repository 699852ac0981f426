/*
 * Client-side proxy, exposed to COM, for one output device of a graph. It holds the device's name,
 * type, configuration and output programs, and sends changes to the server as XML requests. Both
 * constructors fill the fields and build _xmlObjString, the identity XML passed with every
 * scheduler request. Request methods clear _errorInfo, send one Request element, and update local
 * state only when the server accepts. Any failure or exception becomes an HRESULT, with details
 * through GetLastErrorInfo. The program list is only read here and is reachable for changes
 * through OutputPrograms.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using SLGraphClient.Configurators;

namespace SLGraphClient
{
    [System.Runtime.InteropServices.ProgId("SLGraphClient.SLGOutputDevice")]
    [System.Runtime.InteropServices.Guid("CEB47911-9135-4349-9050-7F29F0B4E90C")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class SLGOutputDevice : ISLGOutputDevice, ISLGSupportErrorInfo, ISLGComponent
    {
        /// <summary>
        /// Builds a device with the given type and configuration, marked initialized, with an empty
        /// program list.
        /// </summary>
        internal SLGOutputDevice(SLGScheduler scheduler, SLGGraph graph, string name, string id, SLGDeviceType type, string configuration)
        {
            _scheduler      = scheduler;
            _graph          = graph;
            _name           = name;
            _id             = id;
            _type           = type;
            _configuration  = configuration;
            _isInitialized  = true;
            UpdateBriefInfo();
            UpdateObjectString();
        }

        /// <summary>
        /// Rebuilds a device from its XML. Id is required and DisplayName optional, and the type is
        /// resolved only when the filter and type attributes both exist. _isInitialized ends true
        /// only with a resolved type and either Settings children or an empty type default. Child
        /// program elements are not read here.
        /// </summary>
        internal SLGOutputDevice(SLGGraph graph, XmlNode xmlOutputDevice)
        {
            _graph      = graph;
            _scheduler  = graph.Scheduler;
            
            _id         = XmlHelper.GetAttributeByName(xmlOutputDevice, XmlTags.Id).Value;
            
            XmlAttribute attribute = XmlHelper.GetAttributeByName(xmlOutputDevice, XmlTags.DisplayName);
            if(attribute != null)
                _name = attribute.Value;

            XmlAttribute atrFilter   = XmlHelper.GetAttributeByName(xmlOutputDevice, XmlTags.FilterName);
            XmlAttribute atrType     = XmlHelper.GetAttributeByName(xmlOutputDevice, XmlTags.TypeDevice);
            XmlAttribute atrSubtype  = XmlHelper.GetAttributeByName(xmlOutputDevice, XmlTags.SubtypeDevice);

            if(atrFilter != null && atrType != null)
                _type = graph.Server.GetOutputDeviceType(atrFilter.Value, atrType.Value, atrSubtype != null? atrSubtype.Value : null);
            
            _configuration = XmlHelper.GetChildsXml(xmlOutputDevice, XmlTags.Settings);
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

            UpdateBriefInfo();
            UpdateObjectString();
        }

        /// <summary>
        /// Rebuilds the OutputDevice identity XML holding the id and the graph and server names. It
        /// serializes the document through a StringWriter, and the result is the target object that
        /// every request sends.
        /// </summary>
        internal void UpdateObjectString()
        {
            XmlDocument xmlObject = new XmlDocument();
            XmlNode     obj       = xmlObject.AppendChild(xmlObject.CreateElement(XmlTags.OutputDevice));

            XmlHelper.AppendAttribute(obj, XmlTags.Id,       _id);
            XmlHelper.AppendAttribute(obj, XmlTags.Graph,    _graph.Name);
            XmlHelper.AppendAttribute(obj, XmlTags.Server,   _graph.Server.Name);

            StringWriter strWriter = new StringWriter();

            xmlObject.Save(strWriter);
            _xmlObjString = strWriter.ToString();
        }

        /// <summary>
        /// Always includes the name. When the type is known it adds the type's display name and a
        /// configuration summary from the configurator, or from the neutral formatter without one.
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
        #region ISLGOutputDevice Members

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
        /// Returns the live list itself, so changes made through it show up in
        /// GetOutputProgramsEnumerator and GetProgamByIndex.
        /// </summary>
        internal List<SLGOutputProgram> OutputPrograms
        {
            get
            {
                return _outputPrograms;
            }
        }

        /// <summary>
        /// True only while the graph's recorded clock device is this very object.
        /// </summary>
        public bool HasClocks
		{  
			get 
			{
				return (_graph.DeviceWithClocks == this);
			}
		}
        
        public IEnumerator<SLGOutputProgram> GetOutputProgramsEnumerator()
		{  
            return _outputPrograms.GetEnumerator();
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
        /// When the type fixes the configuration in place, it is resent with the current name and
        /// type. _isInitialized is then forced false even if the resend succeeded. Exceptions are
        /// swallowed.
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

        #region ISLGOutputDevice Members
        
        /// <summary>
        /// Returns the configurator's translation when the type has a configurator, otherwise the
        /// stored text. With no type it gives E_FAIL and a null result.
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
            else if(_type.Configurator != null)
            {
                configuration = _type.Configurator.Translate(_configuration);
            }
            return 0; //S_OK
        }

        /// <summary>
        /// Stores the Configuration attribute of the reply's Result element as is. A failed
        /// request, malformed reply XML, or a missing Result or attribute all return E_FAIL without
        /// changing the stored configuration.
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

                XmlAttribute xmlConfig = XmlHelper.GetAttributeByName(XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result), XmlTags.Configuration);
                if(xmlConfig == null)
                    return unchecked((int)0x80004005); //E_FAIL;

                _configuration = xmlConfig.Value;

                UpdateBriefInfo();
                return 0; //S_OK;
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }

        /// <summary>
        /// Sends name, type and neutral configuration in one request. Null name or type is left out
        /// and kept locally, and null configuration is sent as empty text. With both deviceType and
        /// the current type null, the conversion throws and E_FAIL is returned. On success a new
        /// type is taken without touching the output programs.
        /// </summary>
        public int SetConfiguration(string displayName, SLGDeviceType deviceType, string configuration)
        {
            try
            {
                _errorInfo.Clear();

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
                    if(deviceType != null)
                        _type          = deviceType;
                    if(neutralConfiguration != null)
                        _configuration = neutralConfiguration;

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
        /// Returns the Statistics attribute of the reply's Result element; statistics stays null on
        /// any failure.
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
        
        #region ISLGOutputDevice Members

        /// <summary>
        /// Scans the list linearly and returns the first program whose Index equals index. When
        /// none matches, it returns E_FAIL with a null program.
        /// </summary>
        public int GetProgamByIndex(uint index, out SLGOutputProgram program)
        {
            program = null;
            try
            {
                program = null;
                foreach(SLGOutputProgram tempProgram in _outputPrograms)
                {
                    if(tempProgram.Index == index)
                    {
                        program = tempProgram;
                        return 0; //S_OK
                    }
                }
            }
            catch
            {
            }
            return unchecked((int)0x80004005); //E_FAIL;
        }
        #endregion

        #region ISLGOutputDevice Members

        /// <summary>
        /// After the server accepts, the graph records this device as clock source, which clears
        /// HasClocks on the previous holder.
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
        /// Wraps the stored configuration in an OutputDevice root element, adding filter name and
        /// device type when the type is known, and saves it to fileName. Configuration text that
        /// isn't well-formed XML content, or a failed save, gives E_FAIL.
        /// </summary>
        public int ExportConfiguration(string fileName)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><OutputDevice>" + _configuration + "</OutputDevice>");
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

        #region Members from ISLGSupportErrorInfo

        /// <summary>
        /// Reports the last request's code, the scheduler's text for it, and the details. Returns 1
        /// when no error code is recorded and 0 otherwise.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code        = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details     = _errorInfo.details;

            return (_errorInfo.code == 0)? 1 : 0;
        }
        #endregion

        #region Private fields

        private string                  _configuration;
        private SLGScheduler            _scheduler;
        /// <summary>
        /// Identity XML built by UpdateObjectString and sent with every request.
        /// </summary>
        private string                  _xmlObjString;
        private ErrorInfo               _errorInfo  = new ErrorInfo();

        private SLGGraph                _graph;
        /// <summary>
        /// Kept when the device XML has no DisplayName.
        /// </summary>
        private string                  _name       = "Output Device";
        private string                  _id;
        /// <summary>
        /// Null when the type could not be resolved from the XML; GetConfiguration then fails.
        /// </summary>
        private SLGDeviceType           _type;
        private bool                    _isInitialized;

        private List<SLGOutputProgram>  _outputPrograms = new List<SLGOutputProgram>();

        private string                  _briefInfo;
		
		#endregion
    }
}
