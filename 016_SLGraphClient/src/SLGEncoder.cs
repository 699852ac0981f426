/*
 * Client-side model of one encoder node in a graph. It holds the encoder's video and audio types,
 * presets and configuration strings, and the output programs fed by it. An encoder is built either
 * from explicit values or from an XML element: update reads the Video and Audio children, and each
 * output device child becomes an SLGOutputProgram. Most operations clear _errorInfo, build an XML
 * request and send it through the scheduler together with _xmlObjString, which names this encoder.
 * Local state changes only after the scheduler reports success. Exceptions are swallowed into
 * HRESULT-style E_FAIL codes, and GetLastErrorInfo reports what the last request left behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace SLGraphClient
{
	[System.Runtime.InteropServices.Guid("081C0E29-0348-4853-9322-BB9FED341A6E")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ProgId("SLGraphClient.SLGEncoder")]
	public class SLGEncoder : ISLGEncoder, ISLGEncoder2, ISLGSupportErrorInfo, ISLGComponent
	{
		/// <summary>
		/// HRESULT for an invalid pointer, returned by SetConfiguration when a type is null;
		/// unchecked is needed because the hex literal exceeds int.MaxValue.
		/// </summary>
		private const int E_POINTER = unchecked((int)0x80004003);

		/// <summary>
		/// Programs fed by this encoder; the same objects also sit in each device's OutputPrograms
		/// list, which RemoveOutputProgram and RemoveOutputProgramsLocal() update alongside this
		/// one.
		/// </summary>
		private List<SLGOutputProgram> _outputPrograms = new List<SLGOutputProgram>();
		private SLGScheduler _scheduler = null;
		/// <summary>
		/// Serialized Encoder element carrying id, graph name and server name; passed as the first
		/// argument of every ProcessRequest call and rebuilt only by UpdateObjectString.
		/// </summary>
		private string _xmlObjString = null;
		private SLGGraph _graph = null;
		private string _id = null;
		private string _name = null;
		private SLGEncoderType _videoType = null;
		private SLGEncoderType _audioType = null;
		private SLGEncoderPreset _videoPreset = null;
		private SLGEncoderPreset _audioPreset = null;
		private string _videoConfiguration;
		private string _audioConfiguration;
		/// <summary>
		/// Set directly by the value constructor and by a successful SetConfiguration; when loaded
		/// from XML it is whatever update decides.
		/// </summary>
		private bool _isInitialized = false;
		private string _briefInfo = null;
		/// <summary>
		/// Filled by the scheduler during ProcessRequest and read back by GetLastErrorInfo, so each
		/// request clears it first to avoid reporting a stale error.
		/// </summary>
		private ErrorInfo _errorInfo = new ErrorInfo();


		#region Internal part

		/// <summary>
		/// Builds an encoder from known values without contacting the server and marks it
		/// initialized; types may be null here, which is why UpdateBriefInfo and ToString test for
		/// null.
		/// </summary>
		internal SLGEncoder(SLGGraph graph, string id, SLGEncoderType videoType, SLGEncoderPreset videoPreset,
			string videoConfiguration, SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfiguration)
		{
			_scheduler = graph.Scheduler;
			_graph = graph;
			_name = "Encoder"; // default name
			_id = id;
			_videoType = videoType;
			_videoPreset = videoPreset;
			_videoConfiguration = videoConfiguration;
			_audioType = audioType;
			_audioPreset = audioPreset;
			_audioConfiguration = audioConfiguration;
			_isInitialized = true;
			// update auxiliary variables
			UpdateBriefInfo();
			// No recursion needed: the output program list is still empty at this point.
			UpdateObjectString(false);
		}

		/// <summary>
		/// Builds an encoder from its XML description. The id is read outside the try, while
		/// failures inside update are swallowed and leave the encoder uninitialized; output
		/// programs are parsed either way.
		/// </summary>
		internal SLGEncoder(SLGGraph graph, XmlNode xmlEncoder, SLGInputProgram inputProgram)
		{
			_scheduler = graph.Scheduler;
			_graph = graph;
			_name = "Encoder"; // default name
			_id = XmlHelper.GetAttributeByName(xmlEncoder, XmlTags.Id).Value;
			try
			{
				// If update throws partway, fields assigned before the throw keep their new
				// values, e.g. a valid video type with the audio type still null.
				update(xmlEncoder);
			}
			catch
			{
				// allow _isInitialized to stay non-initialized (can be changed later)
			}
			// get output programs
			foreach (XmlNode node in xmlEncoder.ChildNodes)
			{
				// Element names are compared ignoring case; Video, Audio and any other children
				// are skipped here.
				if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
				{
					// only this makes guess about input and output PIDs
					_outputPrograms.Add(new SLGOutputProgram(graph, node, inputProgram));
				}
			}
			// update auxiliary variables
			UpdateBriefInfo();
			UpdateObjectString(false);
		}

		/// <summary>
		/// Rebuilds the identity string from the current id, graph name and server name; with
		/// bRecursive true each output program rebuilds its own string afterwards.
		/// </summary>
		internal void UpdateObjectString(bool bRecursive)
		{
			XmlDocument xmlRequest = new XmlDocument();
			XmlNode xmlEncoder = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Encoder));
			XmlHelper.AppendAttribute(xmlEncoder, XmlTags.Id, _id);
			XmlHelper.AppendAttribute(xmlEncoder, XmlTags.Graph, _graph.Name);
			XmlHelper.AppendAttribute(xmlEncoder, XmlTags.Server, _graph.Server.Name);
			_xmlObjString = XmlHelper.WriteToString(xmlRequest);
			if (bRecursive)
			{
				foreach (SLGOutputProgram program in _outputPrograms)
				{
					program.UpdateObjectString();
				}
			}
		}

		/// <summary>
		/// Example: name "Encoder", video type named "V1", no audio type gives "Name:
		/// Encoder\nVideo: V1".
		/// </summary>
		private void UpdateBriefInfo()
		{
			_briefInfo = "Name: " + _name;
			if (_videoType != null)
			{
				_briefInfo += "\nVideo: " + _videoType.Name;
			}
			if (_audioType != null)
			{
				_briefInfo += "\nAudio: " + _audioType.Name;
			}
		}
		#endregion // Internal part


		#region Client API, not visible from COM
		public SLGGraph Graph
		{
			get { return _graph; }
		}

		internal string Id
		{
			get { return _id; }
		}

		public string Name
		{
			get { return _name; }
		}

		public SLGEncoderType VideoType
		{
			get { return _videoType; }
		}

		public SLGEncoderType AudioType
		{
			get { return _audioType; }
		}

		public SLGEncoderPreset VideoPreset
		{
			get { return _videoPreset; }
		}

		public SLGEncoderPreset AudioPreset
		{
			get { return _audioPreset; }
		}

		public string VideoConfiguration
		{
			get { return _videoConfiguration; }
		}

		public string AudioConfiguration
		{
			get { return _audioConfiguration; }
		}

		public bool IsInitialized
		{
			get { return _isInitialized; }
		}

		public string BriefInfo
		{
			get { return _briefInfo; }
		}

		/// <summary>
		/// Enumerates the live list, so adding or removing programs during enumeration makes
		/// List&lt;T&gt; throw InvalidOperationException.
		/// </summary>
		public IEnumerator<SLGOutputProgram> GetOutputProgramsEnumerator()
		{
			return _outputPrograms.GetEnumerator();
		}

		/// <summary>
		/// Types are shown only when both exist, e.g. "Encoder:\nV1+A1"; otherwise just the name.
		/// </summary>
		public override string ToString()
		{
			if (_videoType != null && _audioType != null)
			{
				return _name + ":\n" + _videoType.Name + "+" + _audioType.Name;
			}
			return _name;
		}
		#endregion // Client API, not visible from COM


		#region Client API, visible from COM
		/// <summary>
		/// Sends a new configuration to the server and adopts it locally only if the server
		/// accepts. Both types are required, and presets and configuration strings may be null.
		/// Malformed configuration XML throws inside saveConfigToXml and ends as E_FAIL.
		/// </summary>
		public int SetConfiguration(SLGEncoderType videoType, SLGEncoderPreset videoPreset, string videoConfig,
			SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfig)
		{
			try
			{
				_errorInfo.Clear();
				if (videoType == null || audioType == null)
				{
					return E_POINTER;
				}
				// A preset must belong to the given type by reference: a preset whose EncoderType
				// is a different instance is rejected even if it looks identical.
				if ((videoPreset != null && !object.ReferenceEquals(videoType, videoPreset.EncoderType)) ||
					(audioPreset != null && !object.ReferenceEquals(audioType, audioPreset.EncoderType)))
				{
					return HR.E_INVALIDARG;
				}
				XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.SetConfiguration);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Id, _id);
				saveConfigToXml(xmlRoot, videoType, videoPreset, videoConfig, audioType, audioPreset, audioConfig);
				// send request and process response
				string xmlResponse = "";
				string request = XmlHelper.WriteToString(xmlRequest);
				// Fields, the initialized flag and the brief info change only on success; on
				// failure the old configuration stays in place.
				if (_scheduler.ProcessRequest(_xmlObjString, request, out xmlResponse, _errorInfo))
				{
					_videoType = videoType;
					_videoPreset = videoPreset;
					_videoConfiguration = videoConfig;
					_audioType = audioType;
					_audioPreset = audioPreset;
					_audioConfiguration = audioConfig;
					_isInitialized = true;
					UpdateBriefInfo();
					return HR.S_OK;
				}
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// Asks the server for its current configuration and re-applies it through update. If
		/// update throws midway, the result is E_FAIL with _isInitialized false and some fields
		/// already replaced.
		/// </summary>
		public int UpdateConfiguration()
		{
			try
			{
				_errorInfo.Clear();
				XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.GetConfiguration);
				// send request and process response
				string xmlResponse = "";
				string request = XmlHelper.WriteToString(xmlRequest);
				// The request carries only its kind; the target encoder is identified by
				// _xmlObjString.
				if (!_scheduler.ProcessRequest(_xmlObjString, request, out xmlResponse, _errorInfo))
				{
					return HR.E_FAIL;
				}
				XmlDocument xmlResult = new XmlDocument();
				xmlResult.LoadXml(xmlResponse);
				// The response's document element is treated as an encoder node, so it must
				// contain Video and Audio children in the same form the XML constructor reads.
				update(xmlResult.DocumentElement);
				UpdateBriefInfo();
				return HR.S_OK;
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// Returns the raw Statistics attribute of the response's Result element; statistics stays
		/// null on any failure.
		/// </summary>
		public int GetStatistics(out string statistics)
		{
			statistics = null;
			try
			{
				_errorInfo.Clear();
				XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.GetStatistics);
				// send request and process response
				string xmlResponse = "";
				string request = XmlHelper.WriteToString(xmlRequest);
				if (!_scheduler.ProcessRequest(_xmlObjString, request, out xmlResponse, _errorInfo))
				{
					return HR.E_FAIL;
				}
				XmlDocument xmlResult = new XmlDocument();
				xmlResult.LoadXml(xmlResponse);
				// Only top-level nodes of the response are searched for Result.
				XmlNode xmlResultNode = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
				if (xmlResultNode == null)
				{
					return HR.E_FAIL;
				}
				XmlAttribute xmlAttStat = XmlHelper.GetAttributeByName(xmlResultNode, XmlTags.Statistics);
				if (xmlAttStat == null)
				{
					return HR.E_FAIL;
				}
				statistics = xmlAttStat.Value;
				return HR.S_OK;
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// Same flow as AddOutputProgram, plus a PCR PID sent as an extra attribute and passed to
		/// the new program. The input and output PID arrays are parallel: they must be non-empty
		/// and of equal length.
		/// </summary>
		public int AddOutputProgram2(SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name,
			string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program)
		{
			program = null;
			try
			{
				_errorInfo.Clear();
				if (device == null || string.IsNullOrEmpty(name) || inputPIDs == null || outputPIDs == null || inputPIDs.Length < 1 || inputPIDs.Length != outputPIDs.Length)
				{
					return HR.E_INVALIDARG;
				}
				// check if program with such index already exists
				if (device.GetProgamByIndex(index, out program) == HR.S_OK)
				{
					return HR.E_INVALIDARG;
				}
				XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.AddOutputProgram);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Number, index.ToString());
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.PID, pid.ToString());
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.PIDPCR, pidPCR.ToString());
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Name, name);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Provider, provider);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.OutputDevice, device.Id);
				// streams
				for (int i = 0; i < inputPIDs.Length; i++)
				{
					XmlNode xmlNode = xmlRoot.AppendChild(xmlRequest.CreateElement(XmlTags.Stream));
					XmlHelper.AppendAttribute(xmlNode, XmlTags.Id, inputPIDs[i].ToString());
					XmlHelper.AppendAttribute(xmlNode, XmlTags.PID, outputPIDs[i].ToString());
				}
				// send request and process response
				string xmlResponse = "";
				string request = XmlHelper.WriteToString(xmlRequest);
				if (_scheduler.ProcessRequest(_xmlObjString, request, out xmlResponse, _errorInfo))
				{
					XmlDocument xmlResult = new XmlDocument();
					xmlResult.LoadXml(xmlResponse);
					XmlNode xmlNode = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
					if (xmlNode == null)
					{
						return HR.E_FAIL;
					}
					// The new program's id is assigned by the server and read from the Result
					// element.
					string newProgramId = XmlHelper.GetAttributeByName(xmlNode, XmlTags.Id).Value;
					// The graph supplies the input program feeding this encoder, which the new
					// output program is linked to.
					SLGInputProgram inputProgram = _graph.GetInputProgram(this);
					SLGOutputProgram newProgram = new SLGOutputProgram(
						_scheduler, device, newProgramId, index, pid, pidPCR, name, provider, inputProgram, inputPIDs, outputPIDs);
					// The program is recorded locally only after the server has created it.
					_outputPrograms.Add(newProgram);
					program = newProgram;
					return HR.S_OK;
				}
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// COM-facing non-generic enumerator over the same live list; it always succeeds.
		/// </summary>
		public int GetOutputProgramsEnumerator(out IEnumerator progEnum)
		{
			progEnum = _outputPrograms.GetEnumerator();
			return HR.S_OK;
		}


		/// <summary>
		/// Finds a program by device Id string and index rather than by reference, returning the
		/// first match; a null device or no match gives E_FAIL.
		/// </summary>
		public int GetOutputProgram(SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram)
		{
			outputProgram = null;
			try
			{
				if (device == null)
				{
					return HR.E_FAIL;
				}
				foreach (SLGOutputProgram program in _outputPrograms)
				{
					if (program.Device.Id == device.Id && program.Index == index)
					{
						outputProgram = program;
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
		/// Adds an output program without a PCR PID; validation, request layout and response
		/// handling match AddOutputProgram2.
		/// </summary>
		public int AddOutputProgram(SLGOutputDevice device, uint index, uint pid, string name,
			string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program)
		{
			program = null;
			try
			{
				_errorInfo.Clear();
				if (device == null || string.IsNullOrEmpty(name) || inputPIDs == null || outputPIDs == null || inputPIDs.Length < 1 || inputPIDs.Length != outputPIDs.Length)
				{
					return HR.E_INVALIDARG;
				}
				// check if program with such index already exists
				if (device.GetProgamByIndex(index, out program) == HR.S_OK)
				{
					return HR.E_INVALIDARG;
				}
				XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.AddOutputProgram);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Number, index.ToString());
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.PID, pid.ToString());
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Name, name);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Provider, provider);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.OutputDevice, device.Id);
				// streams
				for (int i = 0; i < inputPIDs.Length; i++)
				{
					XmlNode xmlNode = xmlRoot.AppendChild(xmlRequest.CreateElement(XmlTags.Stream));
					XmlHelper.AppendAttribute(xmlNode, XmlTags.Id, inputPIDs[i].ToString());
					XmlHelper.AppendAttribute(xmlNode, XmlTags.PID, outputPIDs[i].ToString());
				}
				// send request and process response
				string xmlResponse = "";
				string request = XmlHelper.WriteToString(xmlRequest);
				if (_scheduler.ProcessRequest(_xmlObjString, request, out xmlResponse, _errorInfo))
				{
					XmlDocument xmlResult = new XmlDocument();
					xmlResult.LoadXml(xmlResponse);
					XmlNode xmlNode = XmlHelper.GetFirtsElementByName(xmlResult.ChildNodes, XmlTags.Result);
					if (xmlNode == null)
					{
						return HR.E_FAIL;
					}
					string newProgramId = XmlHelper.GetAttributeByName(xmlNode, XmlTags.Id).Value;
					SLGInputProgram inputProgram = _graph.GetInputProgram(this);
					SLGOutputProgram newProgram = new SLGOutputProgram(
						_scheduler, device, newProgramId, index, pid, name, provider, inputProgram, inputPIDs, outputPIDs);
					_outputPrograms.Add(newProgram);
					program = newProgram;
					return HR.S_OK;
				}
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// The lookup replaces outputProgram with the instance stored in this encoder, so removal
		/// acts on that stored object even if the caller passed another one with the same device id
		/// and index. A null argument throws and becomes E_FAIL.
		/// </summary>
		public int RemoveOutputProgram(SLGOutputProgram outputProgram)
		{
			try
			{
				_errorInfo.Clear();
				// check if such program exists
				if (GetOutputProgram(outputProgram.Device, outputProgram.Index, out outputProgram) != HR.S_OK)
				{
					return HR.E_FAIL;
				}
				XmlDocument xmlRequest = new XmlDocument();
				XmlNode xmlRoot = xmlRequest.AppendChild(xmlRequest.CreateElement(XmlTags.Request));
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Request, XmlTags.RemoveOutputProgram);
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.Number, outputProgram.Index.ToString());
				XmlHelper.AppendAttribute(xmlRoot, XmlTags.OutputDevice, outputProgram.Device.Id);
				// send request and process response
				string xmlResponse = "";
				string request = XmlHelper.WriteToString(xmlRequest);
				if (_scheduler.ProcessRequest(_xmlObjString, request, out xmlResponse, _errorInfo))
				{
					// Local removal from both the encoder's and the device's lists happens only
					// after the server confirms.
					_outputPrograms.Remove(outputProgram);
					outputProgram.Device.OutputPrograms.Remove(outputProgram);
					return HR.S_OK;
				}
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// Writes the current local configuration to a file without contacting the server and
		/// leaves _errorInfo untouched. A null video or audio type, or malformed configuration
		/// text, throws and becomes E_FAIL.
		/// </summary>
		public int ExportConfiguration(string fileName)
		{
			try
			{
				XmlDocument xmlConfig = new XmlDocument();
				xmlConfig.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>" +
					"<Encoder></Encoder>");
				saveConfigToXml(xmlConfig.DocumentElement, _videoType, _videoPreset, _videoConfiguration,
					_audioType, _audioPreset, _audioConfiguration);
				xmlConfig.Save(fileName);
				return HR.S_OK;
			}
			catch
			{
			}
			return HR.E_FAIL;
		}

		/// <summary>
		/// Returns S_FALSE when no error is recorded (code is S_OK) and S_OK when there is one; the
		/// description comes from the scheduler's error table.
		/// </summary>
		public int GetLastErrorInfo(out int code, out string description, out string details)
		{
			code = _errorInfo.code;
			description = _scheduler.GetErrorString(_errorInfo.code);
			details = _errorInfo.details;
			return (_errorInfo.code == HR.S_OK) ? HR.S_FALSE : HR.S_OK;
		}
		#endregion // Client API, visible from COM


		/// <summary>
		/// Local-only removal of the programs on one device, matched by reference. It collects them
		/// first because removing from _outputPrograms inside its own foreach would throw. Device
		/// lists are not touched.
		/// </summary>
		internal void RemoveOutputProgramsLocal(SLGOutputDevice outputDevice)
		{
			List<SLGOutputProgram> outputProgramsToRemove = new List<SLGOutputProgram>();
			foreach (SLGOutputProgram outputProgram in _outputPrograms)
			{
				if (object.ReferenceEquals(outputProgram.Device, outputDevice))
				{
					outputProgramsToRemove.Add(outputProgram);
				}
			}
			foreach (SLGOutputProgram outputProgram in outputProgramsToRemove)
			{
				_outputPrograms.Remove(outputProgram);
			}
		}

		/// <summary>
		/// The reverse local cleanup: detaches each of this encoder's programs from its device's
		/// list while keeping this encoder's list intact, so the iteration is not disturbed.
		/// </summary>
		internal void RemoveOutputProgramsLocal()
		{
			foreach (SLGOutputProgram outputProgram in _outputPrograms)
			{
				outputProgram.Device.OutputPrograms.Remove(outputProgram);
			}
		}

		/// <summary>
		/// Uses List&lt;T&gt;.Contains, so matching follows SLGOutputProgram's equality, which is
		/// reference equality unless that class overrides Equals.
		/// </summary>
		internal bool ContainsOutputProgram(SLGOutputProgram outputProgram)
		{
			return _outputPrograms.Contains(outputProgram);
		}


		#region Auxiliary stuff
		/// <summary>
		/// Parses an encoder element and replaces all video and audio fields. It throws on an
		/// unknown type or preset, leaving _isInitialized false.
		/// </summary>
		private void update(XmlNode xmlEncoder)
		{
			// reset initialized status first
			_isInitialized = false;
			// video
			XmlNode xmlVideo = XmlHelper.GetFirtsElementByName(xmlEncoder.ChildNodes, XmlTags.Video);
			// The type id is resolved through the graph's server; an unknown id yields null and
			// triggers the exception below.
			_videoType = _graph.Server.GetEncoderTypeById(XmlHelper.GetAttributeByName(xmlVideo, XmlTags.Type).Value);
			// The type must also be a video type, so an audio type id placed in the Video element
			// is rejected.
			if (_videoType == null || _videoType.DataType != XmlTags.Video)
			{
				throw new Exception("Unknown video encoder type.");
			}
			_videoPreset = null;
			XmlAttribute xmlPreset = XmlHelper.GetAttributeByName(xmlVideo, XmlTags.Preset);
			if (xmlPreset != null)
			{
				// A preset id that is present but unknown to this type is an error; an absent
				// preset simply leaves it null.
				_videoPreset = _videoType.GetPresetsById(xmlPreset.Value);
				if (_videoPreset == null)
				{
					throw new Exception("Unknown video encoder preset.");
				}
			}
			// video configuration
			_videoConfiguration = XmlHelper.GetChildsXml(xmlVideo, XmlTags.Settings);
			// Without Settings the type's default Configuration is used, and video counts as
			// initialized only when that default is empty. Example: a type whose default is
			// non-empty but whose Settings are missing stays uninitialized. With Settings present,
			// the type's Configurator translates them and video counts as initialized.
			bool videoInitialized = false;
			if (string.IsNullOrEmpty(_videoConfiguration))
			{
				_videoConfiguration = _videoType.Configuration;
				videoInitialized = string.IsNullOrEmpty(_videoConfiguration);
			}
			else
			{
				_videoConfiguration = _videoType.Configurator.Translate(_videoConfiguration);
				videoInitialized = true;
			}
			// audio
			XmlNode xmlAudio = XmlHelper.GetFirtsElementByName(xmlEncoder.ChildNodes, XmlTags.Audio);
			// Same resolution and checks as for video, against the Audio tag.
			_audioType = _graph.Server.GetEncoderTypeById(XmlHelper.GetAttributeByName(xmlAudio, XmlTags.Type).Value);
			if (_audioType == null || _audioType.DataType != XmlTags.Audio)
			{
				throw new Exception("Unknown audio encoder type.");
			}
			_audioPreset = null;
			xmlPreset = XmlHelper.GetAttributeByName(xmlAudio, XmlTags.Preset);
			if (xmlPreset != null)
			{
				_audioPreset = _audioType.GetPresetsById(xmlPreset.Value);
				if (_audioPreset == null)
				{
					throw new Exception("Unknown audio encoder preset.");
				}
			}
			// audio configuration
			_audioConfiguration = XmlHelper.GetChildsXml(xmlAudio, XmlTags.Settings);
			// Same rule as video: missing Settings count as initialized only if the type's default
			// configuration is empty.
			bool audioInitialized = false;
			if (string.IsNullOrEmpty(_audioConfiguration))
			{
				_audioConfiguration = _audioType.Configuration;
				audioInitialized = string.IsNullOrEmpty(_audioConfiguration);
			}
			else
			{
				_audioConfiguration = _audioType.Configurator.Translate(_audioConfiguration);
				audioInitialized = true;
			}
			// Both parts must be initialized; the non-short-circuit & gives the same result as &&
			// here because both operands are plain bools.
			_isInitialized = videoInitialized & audioInitialized;
		}

		/// <summary>
		/// Some parameters can be null.
		/// </summary>
		internal static void saveConfigToXml(XmlNode xmlEncoder, SLGEncoderType videoType, SLGEncoderPreset videoPreset, string videoConfig,
			SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfig)
		{
			// Video
			XmlNode xmlVideo = xmlEncoder.AppendChild(xmlEncoder.OwnerDocument.CreateElement(XmlTags.Video));
			// Appends Video and Audio elements to xmlEncoder. videoType and audioType must be
			// non-null since their Id is read unconditionally, while null presets and
			// configuration strings are simply omitted.
			XmlHelper.AppendAttribute(xmlVideo, XmlTags.Type, videoType.Id);
			if (videoPreset != null)
			{
				XmlHelper.AppendAttribute(xmlVideo, XmlTags.Preset, videoPreset.Id);
			}
			if (videoConfig != null)
			{
				XmlDocument xmlDoc = new XmlDocument();
				// The configuration is a fragment that may have several top-level elements, so it
				// is wrapped in Root to parse; invalid XML throws XmlException, which callers turn
				// into E_FAIL.
				xmlDoc.LoadXml("<Root>" + videoConfig + "</Root>");
				XmlHelper.CopyNode(xmlVideo, xmlDoc.DocumentElement);
			}
			// Audio
			XmlNode xmlAudio = xmlEncoder.AppendChild(xmlEncoder.OwnerDocument.CreateElement(XmlTags.Audio));
			// Mirrors the video section, with audioType required and audioPreset and audioConfig
			// optional.
			XmlHelper.AppendAttribute(xmlAudio, XmlTags.Type, audioType.Id);
			if (audioPreset != null)
			{
				XmlHelper.AppendAttribute(xmlAudio, XmlTags.Preset, audioPreset.Id);
			}
			if (audioConfig != null)
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml("<Root>" + audioConfig + "</Root>");
				XmlHelper.CopyNode(xmlAudio, xmlDoc.DocumentElement);
			}
		}
		#endregion // Auxiliary stuff
	}
}
