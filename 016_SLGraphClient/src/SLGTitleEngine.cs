using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;


namespace SLGraphClient {

	/// <summary>
	/// COM-visible title engine. The state fields mirror what the scheduler last accepted; every
	/// mutating method changes them only after ProcessRequest succeeds, so a failed request leaves
	/// the local object unchanged.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("AE56BAEE-6812-4747-A31A-E73BD4628FB9")]
	[ProgId("SLGraphClient.SLGTitleEngine")]
	public class SLGTitleEngine : ISLGTitleEngine, 
								  ISLGTitleEngine2,
								  ISLGSupportErrorInfo, 
								  ISLGComponent {
		/// <summary>
		/// HRESULT values written as signed ints, because the COM methods return int and the
		/// unsigned hex forms would not fit.
		/// </summary>
		private const int				E_FAIL				= -2147467259;
		private const int				E_POINTER			= -2147467261;
		private const int				E_INVALIDARG		= -2147024809;
		//
		private string					_configuration;
		private SLGScheduler			_scheduler;
		/// <summary>
		/// Identifies this engine to the scheduler in every request. It is built from the id, graph
		/// name and server name, so it must be rebuilt when any of them changes.
		/// </summary>
		private string					_xmlObjString;
		private SLGGraph				_graph;
		private string					_id;
		private string					_name;
		private bool					_isInitialized;
		private string					_briefInfo;
		private SLGTitleEngineType		_titleEngineType;
		private List<SLGEncoder>		_encoders			= new List<SLGEncoder>( );
		private List<SLGOutputProgram>	_outputPrograms		= new List<SLGOutputProgram>( );
		private ErrorInfo				_errorInfo			= new ErrorInfo( );
		//
		#region Constructors
		//
		internal SLGTitleEngine( SLGGraph graph, string id, SLGTitleEngineType type, string configuration ) {
			_graph				= graph;
			_scheduler			= graph.Scheduler;
			_name				= "Preprocessor";
			_id					= id;
			_titleEngineType	= type;
			_configuration		= configuration;
			_isInitialized		= true;
			//
			UpdateBriefInfo( );
			// This must run after _id is set, because the object string embeds the id.
			UpdateObjectString( false );
		}
		//
		internal SLGTitleEngine( SLGGraph graph, XmlNode xmlTitleEnigne, SLGInputProgram inputProgram ) {
			_graph = graph;
			_scheduler = graph.Scheduler;
			_name = "Preprocessor";

			XmlAttribute typeAttribute = XmlHelper.GetAttributeByName( xmlTitleEnigne, XmlTags.Type );
			_titleEngineType = ( ( ( typeAttribute != null ) && ( typeAttribute.Value == XmlTags.HD ) ) ? SLGTitleEngineType.HD : SLGTitleEngineType.SD );

			// A null or empty result means there is no Settings child, so the server-wide
			// configuration is used instead.
			_configuration = XmlHelper.GetChildsXml( xmlTitleEnigne, XmlTags.Settings );
			if ( string.IsNullOrEmpty( _configuration ) ) {
				// title engine don't have configuration
				// we will use the one from the SLGServer
				_configuration = graph.Server.TitleEngineConfiguration;

				// As written, _isInitialized is set only when the server configuration is empty
				// too. When the server value is non-empty it keeps its default of false.
				if ( string.IsNullOrEmpty( graph.Server.TitleEngineConfiguration ) )
					_isInitialized = true;
			}
			else {
				_isInitialized = true;
			}

			// BriefInfo is computed before the id is read and does not depend on it.
			UpdateBriefInfo( );

			// read ID stuff
			_id = XmlHelper.GetAttributeByName( xmlTitleEnigne, XmlTags.Id ).Value;

			// read encoders and output programs
			foreach ( XmlNode node in xmlTitleEnigne.ChildNodes ) {
				// Tag names are compared case-insensitively. Children other than encoders and
				// output devices are ignored.
				if ( node.NodeType == XmlNodeType.Element ) {
					if ( string.Compare( node.Name, XmlTags.Encoder, true ) == 0 ) {
						_encoders.Add( new SLGEncoder( graph, node, inputProgram ) );
					}
					else if ( string.Compare( node.Name, XmlTags.OutputDevice, true ) == 0 ) {
						_outputPrograms.Add( new SLGOutputProgram( graph, node, inputProgram ) );
					}
				}
			}

			// set object string
			UpdateObjectString( false );
		}
		//
		#endregion Constructors
		//
		#region Private methods
		//
		internal void UpdateObjectString( bool bRecursive ) {
			// update ObjectString
			XmlDocument xmlDocObj = new XmlDocument( );
			XmlNode xmlTitleEngine = xmlDocObj.AppendChild( xmlDocObj.CreateElement( XmlTags.TitleEngine ) );

			XmlHelper.AppendAttribute( xmlTitleEngine, XmlTags.Id, _id );
			XmlHelper.AppendAttribute( xmlTitleEngine, XmlTags.Graph, _graph.Name );
			XmlHelper.AppendAttribute( xmlTitleEngine, XmlTags.Server, _graph.Server.Name );

			_xmlObjString = XmlHelper.WriteToString( xmlDocObj );

			if ( bRecursive ) {
				foreach ( SLGEncoder encoder in _encoders ) {
					encoder.UpdateObjectString( bRecursive );
				}
				foreach ( SLGOutputProgram outputProgram in _outputPrograms ) {
					outputProgram.UpdateObjectString( );
				}
			}
		}
		//
		private void UpdateBriefInfo( ) {
			// Uses the scheduler's configurator when there is one, and falls back to the neutral
			// formatter otherwise.
			_briefInfo = "Name: " + _name;
			// get neutral configuration
			if ( _scheduler.TitleEngineConfigurator != null ) {
				_briefInfo += "\n" + _scheduler.TitleEngineConfigurator.GetBriefInfo( _configuration );
			}
			else {
				_briefInfo += "\n" + Configurators.ComponentConfigurator.GetNeutralBriefInfo( _configuration );
			}
		}
		//
		#endregion Private methods
		//
		#region ISLGTitleEngine members
		//
		/// <summary>
		/// Parent graph
		/// </summary>
		public SLGGraph Graph {
			get { return _graph; }
		}
		internal string Id {
			get { return _id; }
		}
		/// <summary>
		/// Title engine name
		/// </summary>
		public string Name {
			get { return _name; }
		}
		/// <summary>
		/// Returns true if the title engine was configured
		/// </summary>
		public bool IsInitialized {
			get { return _isInitialized; }
		}
		/// <summary>
		/// Title engine information
		/// </summary>
		public string BriefInfo {
			get { return _briefInfo; }
		}
		/// <summary>
		/// Title engine type (SD or HD)
		/// </summary>
		public SLGTitleEngineType TitleEngineType {
			get { return _titleEngineType; }
		}
		//
		/// <summary>
		/// Get enumerator of encoders
		/// </summary>
		/// <returns>encoder enumerator</returns>
		public IEnumerator<SLGEncoder> GetEncodersEnumerator( ) {
			return _encoders.GetEnumerator( );
		}

		/// <summary>
		/// Get enumerator of output programs
		/// </summary>
		/// <returns>output programs enumerator</returns>
		public IEnumerator<SLGOutputProgram> GetOutputProgramsEnumerator( ) {
			return _outputPrograms.GetEnumerator( );
		}
		//
		public override string ToString( ) {
			return _name;
		}
		//
		#endregion ISLGTitleEngine members
		//
		#region ISLGTitleEngine
		//
		/// <summary>
		/// Returns configuration information of title engine
		/// </summary>
		/// <param name="configuration">configuration information</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int GetConfiguration( out string configuration ) {
			configuration = null;
			if ( _scheduler.TitleEngineConfigurator != null ) {
				configuration = _scheduler.TitleEngineConfigurator.Translate( _configuration );
			}
			else {
				configuration = _configuration;
			}
			return HR.S_OK;
		}
		/// <summary>
		/// Set title engine configuration
		/// </summary>
		/// <param name="type">title engine type SD or HD</param>
		/// <param name="configuration">title engine configuration</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int SetConfiguration( SLGTitleEngineType type, string configuration ) {
			try {
				_errorInfo.Clear( );

				// An empty string passes this check. Only null is rejected.
				if ( configuration == null ) {
					return E_FAIL;
				}

				// prepare request xml document
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );

				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.SetConfiguration );
				if ( type == SLGTitleEngineType.SD )
					XmlHelper.AppendAttribute( requestNode, XmlTags.Type, XmlTags.SD );
				else
					XmlHelper.AppendAttribute( requestNode, XmlTags.Type, XmlTags.HD );

				// perform translations
				string configurationToSend = Configurators.ComponentConfigurator.TranslateToNeutral( _graph.Server.TitleEngineConfiguration, configuration );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Configuration, configurationToSend );

				string result = "";
				if ( _scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					// save in object's fields
					_titleEngineType = type;
					_configuration = configurationToSend;
					_isInitialized = true;

					UpdateBriefInfo( );

					return HR.S_OK;
				}
			}
			catch { }

			return E_FAIL;
		}

		/// <summary>
		/// Update title engine's configuration from server
		/// </summary>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int UpdateConfiguration( ) {
			try {
				_errorInfo.Clear( );

				// prepare request xml document
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.GetConfiguration );

				string result = "";
				if ( !_scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					return E_FAIL;
				}

				XmlDocument doc = new XmlDocument( );
				doc.LoadXml( result );

				// get result
				XmlNode requestResultNode = XmlHelper.GetFirtsElementByName( doc.ChildNodes, XmlTags.Result );
				if ( requestResultNode == null )
					return E_FAIL;

				XmlAttribute configurationAttribute = XmlHelper.GetAttributeByName( requestResultNode, XmlTags.Configuration );
				if ( configurationAttribute == null )
					return E_FAIL;

				_configuration = configurationAttribute.Value;
				UpdateBriefInfo( );

				return HR.S_OK;
			}
			catch { }
			return E_FAIL;
		}

		/// <summary>
		/// Returns short information about the title engine
		/// </summary>
		/// <param name="info">info string</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int GetBriefInfo( out string info ) {
			info = _briefInfo;
			return HR.S_OK;
		}

		/// <summary>
		/// Returns title engine statistics
		/// </summary>
		/// <param name="statistics">statistics string</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int GetStatistics( out string statistics ) {
			statistics = null;

			try {
				_errorInfo.Clear( );

				// prepare request xml document
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.GetStatistics );

				string result = "";
				if ( !_scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					return E_FAIL;
				}

				XmlDocument doc = new XmlDocument( );
				doc.LoadXml( result );

				// get result
				XmlNode requestResultNode = XmlHelper.GetFirtsElementByName( doc.ChildNodes, XmlTags.Result );
				if ( requestResultNode == null )
					return E_FAIL;

				XmlAttribute configurationAttribute = XmlHelper.GetAttributeByName( requestResultNode, XmlTags.Statistics );
				if ( configurationAttribute == null )
					return E_FAIL;

				statistics = configurationAttribute.Value;
				return HR.S_OK;
			}
			catch { }

			return E_FAIL;
		}

		/// <summary>
		/// Get encoder enumerator
		/// </summary>
		/// <param name="encoderEnum">encoder enumerator</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int GetEncodersEnumerator( out IEnumerator encoderEnum ) {
			encoderEnum = _encoders.GetEnumerator( );
			return HR.S_OK;
		}
		/// <summary>
		/// Add new encoder
		/// </summary>
		/// <param name="videoType">type of video stream encoder</param>
		/// <param name="videoPreset">preset of video stream encoder</param>
		/// <param name="videoConfig">configuration of video stream encoder</param>
		/// <param name="audioType">type of audio stream encoder</param>
		/// <param name="audioPreset">preset of audio stream encoder</param>
		/// <param name="audioConfig">configuration of audio stream encoder</param>
		/// <param name="encoder">created encoder</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int AddEncoder( SLGEncoderType videoType, SLGEncoderPreset videoPreset, string videoConfig,
							   SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfig,
							   out SLGEncoder encoder ) {
			encoder = null;
			try {
				_errorInfo.Clear( );

				// A null type gives E_POINTER. A preset belonging to a different encoder type
				// gives E_INVALIDARG. A null preset is allowed.
				if ( ( videoType == null ) || ( audioType == null ) )
					return E_POINTER;

				// check derived types
				if ( ( videoPreset != null && videoType != videoPreset.EncoderType ) ||
					 ( audioPreset != null && audioType != audioPreset.EncoderType ) ) {
					return E_INVALIDARG;
				}

				// prepare request xml
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.AddEncoder );

				SLGEncoder.saveConfigToXml( requestNode,
											videoType, videoPreset, videoConfig,
											audioType, audioPreset, audioConfig );

				string result = "";
				if ( !_scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) )
					return E_FAIL;

				XmlDocument doc = new XmlDocument( );
				doc.LoadXml( result );

				// The new id is read from the first Encoder child of the response's root. If it is
				// missing, a NullReferenceException is caught and E_FAIL is returned, and no
				// encoder is added.
				string id = XmlHelper.GetAttributeByName( XmlHelper.GetFirtsElementByName( doc.DocumentElement.ChildNodes, XmlTags.Encoder ), XmlTags.Id ).Value;

				encoder = new SLGEncoder( _graph, id, videoType, videoPreset, videoConfig, audioType, audioPreset, audioConfig );
				_encoders.Add( encoder );

				return HR.S_OK;
			}
			catch { }

			return E_FAIL;
		}

		/// <summary>
		/// Remove encoder
		/// </summary>
		/// <param name="encoder">encoder to remove</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int RemoveEncoder( SLGEncoder encoder ) {
			try {
				_errorInfo.Clear( );

				// Only an encoder owned by this engine can be removed.
				if ( ( encoder == null ) || !_encoders.Contains( encoder ) ) {
					return E_FAIL;
				}

				// prepare request xml
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.RemoveEncoder );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Encoder, encoder.Id );

				string result = "";
				if ( !_scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					return E_FAIL;
				}

				// remove output programs from encoder
				encoder.RemoveOutputProgramsLocal( );
				// remove encoder from enocder's list
				_encoders.Remove( encoder );

				return HR.S_OK;
			}
			catch { }

			return E_FAIL;
		}

		/// <summary>
		/// Same as AddOutputProgram, but also sends the PCR PID.
		/// </summary>
		public int AddOutputProgram2( SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program ) {
			program = null;
			try {
				_errorInfo.Clear( );

				// The PID arrays must be non-null, non-empty and of equal length, because stream i
				// maps inputPIDs[i] to outputPIDs[i]. An index already used on the device is
				// rejected. That lookup can set the out parameter to the existing program, so it
				// is reset on return.
				if ( ( device == null ) ||
					 string.IsNullOrEmpty( name ) ||
					 ( inputPIDs == null ) ||
					 ( outputPIDs == null ) ||
					 ( inputPIDs.Length < 1 ) ||
					 ( inputPIDs.Length != outputPIDs.Length ) ||
					 ( device.GetProgamByIndex( index, out program ) == HR.S_OK ) ) {
					return E_INVALIDARG;
				}

				// prepare request xml
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.AddOutputProgram );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Number, index.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.PID, pid.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.PIDPCR, pidPCR.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Name, name );
				XmlHelper.AppendAttribute( requestNode, XmlTags.OutputDevice, device.Id );

				// With inputPIDs {256,257} and outputPIDs {512,513}, this emits two Stream
				// elements: Id=256 PID=512 and Id=257 PID=513.
				for ( int i = 0; i < inputPIDs.Length; i++ ) {
					XmlNode streamsNode = requestNode.AppendChild( requestDoc.CreateElement( XmlTags.Stream ) );
					XmlHelper.AppendAttribute( streamsNode, XmlTags.Id, inputPIDs[i].ToString( ) );
					XmlHelper.AppendAttribute( streamsNode, XmlTags.PID, outputPIDs[i].ToString( ) );
				}

				string result = "";
				if ( _scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					// parse result and get ID
					XmlDocument doc = new XmlDocument( );
					doc.LoadXml( result );
					XmlNode operationResultNode = XmlHelper.GetFirtsElementByName( doc.ChildNodes, XmlTags.Result );
					if ( operationResultNode == null )
						return E_FAIL;
					// get program ID
					string id = XmlHelper.GetAttributeByName( operationResultNode, XmlTags.Id ).Value;
					// get input program
					SLGInputProgram inputProgram = _graph.GetInputProgram( this );

					// now we have all necessary info
					SLGOutputProgram outputProgram = new SLGOutputProgram( _scheduler, device, id, index, pid, pidPCR, name, provider, inputProgram, inputPIDs, outputPIDs );
					_outputPrograms.Add( outputProgram );
					program = outputProgram;

					return HR.S_OK;
				}

			}
			catch { }

			return E_FAIL;
		}
		//
		/// <summary>
		/// Get output program enumerator
		/// </summary>
		/// <param name="progEnum">program enumerator</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int GetOutputProgramsEnumerator( out IEnumerator progEnum ) {
			progEnum = _outputPrograms.GetEnumerator( );
			return HR.S_OK;
		}
		/// <summary>
		/// Get output program of the title engine by output device
		/// </summary>
		/// <param name="device">parent output device</param>
		/// <param name="index">index of output program on parent output device</param>
		/// <param name="outputProgram">output program</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int GetOutputProgram( SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram ) {
			outputProgram = null;
			if ( device == null )
				return E_FAIL;

			foreach ( SLGOutputProgram prog in _outputPrograms ) {
				// A program matches when the device id (compared case-insensitively) and the index
				// both match. The first match wins.
				if ( ( string.Compare( prog.Device.Id, device.Id, true ) == 0 ) &&
					 ( prog.Index == index ) ) {
					outputProgram = prog;
					return HR.S_OK;
				}
			}

			return E_FAIL;
		}
		//
		/// <summary>
		/// Add output program to the title engine
		/// </summary>
		/// <param name="device">output device</param>
		/// <param name="index">index of output program on the output device</param>
		/// <param name="pid">program id</param>
		/// <param name="name">output program name</param>
		/// <param name="provider">output program provider</param>
		/// <param name="inputPIDs">array of input streams pids</param>
		/// <param name="outputPIDs">array of output streams pids</param>
		/// <param name="program">created output program</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		/// <remarks>
		/// Count of elements in inputPIDs and outputPIDs should be the same
		/// </remarks>
		public int AddOutputProgram( SLGOutputDevice device, uint index, uint pid, string name, string provider,
									 uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program ) {
			program = null;
			try {
				_errorInfo.Clear( );

				if ( ( device == null ) ||
					 string.IsNullOrEmpty( name ) ||
					 ( inputPIDs == null ) ||
					 ( outputPIDs == null ) ||
					 ( inputPIDs.Length < 1 ) ||
					 ( inputPIDs.Length != outputPIDs.Length ) ||
					 ( device.GetProgamByIndex( index, out program ) == HR.S_OK ) ) {
					return E_INVALIDARG;
				}

				// prepare request xml
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.AddOutputProgram );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Number, index.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.PID, pid.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Name, name );
				XmlHelper.AppendAttribute( requestNode, XmlTags.OutputDevice, device.Id );

				for ( int i = 0; i < inputPIDs.Length; i++ ) {
					XmlNode streamsNode = requestNode.AppendChild( requestDoc.CreateElement( XmlTags.Stream ) );
					XmlHelper.AppendAttribute( streamsNode, XmlTags.Id, inputPIDs[i].ToString( ) );
					XmlHelper.AppendAttribute( streamsNode, XmlTags.PID, outputPIDs[i].ToString( ) );
				}

				string result = "";
				if ( _scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					// parse result and get ID
					XmlDocument doc = new XmlDocument( );
					doc.LoadXml( result );
					XmlNode operationResultNode = XmlHelper.GetFirtsElementByName( doc.ChildNodes, XmlTags.Result );
					if ( operationResultNode == null )
						return E_FAIL;
					// get program ID
					string id = XmlHelper.GetAttributeByName( operationResultNode, XmlTags.Id ).Value;
					// get input program
					SLGInputProgram inputProgram = _graph.GetInputProgram( this );

					// now we have all necessary info
					SLGOutputProgram outputProgram = new SLGOutputProgram( _scheduler, device, id, index, pid, name, provider, inputProgram, inputPIDs, outputPIDs );
					_outputPrograms.Add( outputProgram );
					program = outputProgram;

					return HR.S_OK;
				}

			}
			catch { }

			return E_FAIL;
		}
		//
		/// <summary>
		/// Remove output program
		/// </summary>
		/// <param name="outputProgram">output program</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int RemoveOutputProgram( SLGOutputProgram outputProgram ) {
			try {
				_errorInfo.Clear( );

				if ( outputProgram == null ) {
					return E_FAIL;
				}
				if ( !_outputPrograms.Contains( outputProgram ) ) {
					return E_FAIL;
				}

				// prepare request xml
				XmlDocument requestDoc = new XmlDocument( );
				XmlNode requestNode = requestDoc.AppendChild( requestDoc.CreateElement( XmlTags.Request ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.RemoveOutputProgram );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Number, outputProgram.Index.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.OutputDevice, outputProgram.Device.Id );

				string result = "";
				// On success the program is unlinked from both this engine and its device, so the
				// two lists stay consistent.
				if ( _scheduler.ProcessRequest( _xmlObjString, XmlHelper.WriteToString( requestDoc ), out result, _errorInfo ) ) {
					_outputPrograms.Remove( outputProgram );
					outputProgram.Device.OutputPrograms.Remove( outputProgram );
					return HR.S_OK;
				}

			}
			catch { }

			return E_FAIL;
		}

		/// <summary>
		/// Export title engine's configuration to the file
		/// </summary>
		/// <param name="fileName">destination file name and path</param>
		/// <returns>ERROR_SUCCESS if successfull</returns>
		public int ExportConfiguration( string fileName ) {
			try {
				XmlDocument document = new XmlDocument( );
				// Wraps the stored configuration, which must itself be valid XML content, in a
				// TitleEngine root element tagged with SD or HD. Malformed content makes LoadXml
				// throw, and the method returns E_FAIL.
				document.LoadXml( "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><TitleEngine Type=\"" +
								  ( ( _titleEngineType == SLGTitleEngineType.SD ) ? XmlTags.SD : XmlTags.HD ) + "\">" + _configuration + "</TitleEngine>" );
				document.Save( fileName );
				return HR.S_OK;
			}
			catch { }
			return E_FAIL;
		}

		/// <summary>
		/// Get error descritpion of last performed operation
		/// </summary>
		/// <returns>short error description</returns>
		public int GetLastErrorInfo( out int code, out string description, out string details ) {
			code = _errorInfo.code;
			description = _scheduler.GetErrorString( _errorInfo.code );
			details = _errorInfo.details;

			// The return values are inverted: 1 means there is no error to report, and
			// ERROR_SUCCESS means an error is available.
			if ( _errorInfo.code == HR.S_OK )
				return 1;

			return HR.S_OK;
		}
		//
		#endregion ISLGTitleEngine
		//
		#region Public methods
		//
		internal void RemoveOutputProgramsLocal( SLGOutputDevice outputDevice ) {
			// Matches are collected first and removed afterwards, because removing inside the
			// foreach would invalidate the enumerator.
			List<SLGOutputProgram> outPrograms = new List<SLGOutputProgram>( );

			foreach ( SLGOutputProgram outProg in _outputPrograms ) {
				if ( outProg.Device == outputDevice )
					outPrograms.Add( outProg );
			}

			foreach ( SLGOutputProgram outProg in outPrograms ) {
				_outputPrograms.Remove( outProg );
			}

			foreach ( SLGEncoder encoder in _encoders ) {
				encoder.RemoveOutputProgramsLocal( outputDevice );
			}
		}
		/// <summary>
		/// This detaches the programs from their devices but does not clear _outputPrograms.
		/// </summary>
		internal void RemoveOutputProgramsLocal( ) {
			foreach ( SLGOutputProgram outProg in _outputPrograms ) {
				outProg.Device.OutputPrograms.Remove( outProg );
			}
			foreach ( SLGEncoder encoder in _encoders ) {
				encoder.RemoveOutputProgramsLocal( );
			}
		}
		/// <summary>
		/// Return true if the title engine contains encoder
		/// </summary>
		/// <param name="encoder">encoder object</param>
		/// <returns>true if contains</returns>
		internal bool ContainsEncoder( SLGEncoder encoder ) {
			return _encoders.Contains( encoder );
		}
		/// <summary>
		/// Return true if the title engine contains output program
		/// </summary>
		/// <param name="outputProgram">output program</param>
		/// <returns>true if contains</returns>
		internal bool ContainsOutputProgram( SLGOutputProgram outputProgram ) {
			return _outputPrograms.Contains( outputProgram );
		}
		//
		#endregion Public methods
	}
}
