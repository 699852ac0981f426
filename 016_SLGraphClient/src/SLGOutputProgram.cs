/*
 * Represents one output program of an output device and keeps its local view in step with the
 * scheduler. It is built either from explicit values or from an XML node. Either way it copies the
 * input program's streams that have UsageFlag set, maps their PIDs to output PIDs, builds the
 * object string that names it to the scheduler, and adds itself to its device's OutputPrograms
 * list. SetConfiguration and SetConfiguration2 send a request through the scheduler and change
 * local fields only after the scheduler accepts it. UpdateStreams and SetUninitialized keep the
 * stream list in step with the input program.
 */
namespace SLGraphClient
{
	using System;
	using System.ServiceModel;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// With ClassInterfaceType.None, COM clients reach this class only through the interfaces it
	/// implements; the ProgId and Guid are how it is registered and created.
	/// </summary>
	[ClassInterface( ClassInterfaceType.None ), Guid( "23DFAAFE-BC8C-41fb-A27B-35A1D3EAB2A4" ),
	ProgId( "SLGraphClient.SLGOutputDevice" )]
	public class SLGOutputProgram : ISLGOutputProgram, ISLGOutputProgram2, ISLGSupportErrorInfo, ISLGComponent
	{
		// managing scheduler
		private SLGScheduler	_scheduler = null;
		// program ID
		private string			_id = null;
		// cached string containing object specific info
		private string			_xmlObjString = null;
		// output device
		private SLGOutputDevice	_device = null;
		// program's PCR PID
		private uint			_pidPCR;
		// program's PID
		private uint			_pid;
		// program index
		private uint			_index;
		// program's name
		private string			_name = "Program";
		// program's provider
		private string			_provider = "";
        // initialization flag
        private bool            _isInitialized = false;
		// info about the stream - moniker, PID ...
		private List<SLGStream>	_streams = new List<SLGStream>( );

		// brief string info about the stream
		private string			_briefInfo = null;

		// error information
		private ErrorInfo	_errorInfo = new ErrorInfo( );

		#region Constructor & Destructor

		/// <summary>
		/// Streams are copied only when inputProgram is given; in that case inputPIDs must be
		/// non-null and outputPIDs must have at least as many entries, because both are indexed by
		/// the same i. The program starts initialized.
		/// </summary>
		internal SLGOutputProgram( SLGScheduler scheduler, SLGOutputDevice device, string id, uint index,
			uint pid, string name, string provider, SLGInputProgram inputProgram, uint[] inputPIDs, uint[] outputPIDs )
		{
			_device     = device;

			_id         = id;
			_name       = name;
			_provider   = provider;
			_index      = index;
			_pid        = pid;

            // copy streams
            if ( inputProgram != null )
            {
                IEnumerator<SLGStream> streamEnum = inputProgram.GetStreamsEnumerator( );

                streamEnum.Reset();
                while (streamEnum.MoveNext())
                {
                    if (streamEnum.Current.UsageFlag)
                    {
                        // Each copy starts with Id and PID both set to the input PID, so a stream
                        // left out of inputPIDs keeps an identity mapping.
                        _streams.Add(new SLGStream(streamEnum.Current.PID, streamEnum.Current.PID, streamEnum.Current.MajorType, null, streamEnum.Current.UsageFlag,
                                                    streamEnum.Current.Name, streamEnum.Current.IsScrambled, streamEnum.Current.ServiceType, streamEnum.Current.IsRunning));
                    }
                }

                // update output PIDs
                for ( int i = 0; i < inputPIDs.Length; i++ )
                {
                    foreach ( SLGStream stream in _streams )
                    {
                        // Id keeps the input PID, so matching on it finds the stream. With
                        // inputPIDs {256} and outputPIDs {512}, the stream with Id 256 gets PID
                        // 512.
                        if ( stream.Id == inputPIDs[i] )
                        {
                            stream.PID = outputPIDs[i];
                            break;
                        }
                    }
                }
            }
            _scheduler = scheduler;

            _isInitialized = true;
            UpdateBriefInfo( );
            UpdateObjectString( );

			// add to device
			_device.OutputPrograms.Add( this );
		}

		/// <summary>
		/// _pidPCR is set after the chained constructor returns. This is harmless because neither
		/// the brief info nor the object string uses it.
		/// </summary>
		internal SLGOutputProgram( SLGScheduler scheduler, SLGOutputDevice device, string id, uint index,
			uint pid, uint pidPCR, string name, string provider, SLGInputProgram inputProgram, uint[] inputPIDs, uint[] outputPIDs ) : 
			this( scheduler, device, id, index, pid, name, provider, inputProgram, inputPIDs, outputPIDs )
		{
			_pidPCR = pidPCR;
		}

		/// <summary>
		/// Builds the program from stored XML, taking optional attributes only when they are
		/// present. The program counts as initialized only if the Number attribute parses into
		/// _index.
		/// </summary>
		internal SLGOutputProgram( SLGGraph graph, XmlNode xmlOutputProgram, SLGInputProgram inputProgram )
		{
			// init scheduler
			_scheduler = graph.Scheduler;

			// get program's ID
			_id = XmlHelper.GetAttributeByName( xmlOutputProgram, XmlTags.OutputProgram ).Value;

			// get name
			XmlAttribute xmlName = XmlHelper.GetAttributeByName( xmlOutputProgram, XmlTags.Name );
			if ( xmlName != null )
			{
				_name	   = xmlName.Value;
			}

			// get provider
			XmlAttribute xmlProvider = XmlHelper.GetAttributeByName( xmlOutputProgram, XmlTags.Provider );
			if ( xmlProvider != null )
			{
				_provider = xmlProvider.Value;
			}

			// get PID
			XmlHelper.GetUIntAttribute( xmlOutputProgram, XmlTags.PID, out _pid );

			// get PCR PID
			XmlHelper.GetUIntAttribute( xmlOutputProgram, XmlTags.PIDPCR, out _pidPCR );

			// get program's number
			_isInitialized = XmlHelper.GetUIntAttribute( xmlOutputProgram, XmlTags.Number, out _index );

			// get device
			_device = graph.GetOutputDeviceById( XmlHelper.GetAttributeByName( xmlOutputProgram, XmlTags.Id ).Value );

			// copy streams
			if ( inputProgram != null )
			{
				IEnumerator<SLGStream> streamEnum = inputProgram.GetStreamsEnumerator( );

				// Reset is called before the first MoveNext. The loop body then runs only for the
				// items that MoveNext reaches.
				for ( streamEnum.Reset( ); streamEnum.MoveNext( ); )
				{
					if (streamEnum.Current.UsageFlag)
					{
						_streams.Add(new SLGStream(streamEnum.Current.PID, streamEnum.Current.PID, streamEnum.Current.MajorType, null, streamEnum.Current.UsageFlag,
														streamEnum.Current.Name, streamEnum.Current.IsScrambled, streamEnum.Current.ServiceType, streamEnum.Current.IsRunning));
					}
				}

				// update output PIDs
				foreach ( XmlNode xmlStream in xmlOutputProgram.ChildNodes )
				{
					uint streamID;
					uint streamPID;

					// A child counts only if it is an element named Stream (case-insensitive) and
					// both its Id and PID parse as unsigned integers. Other nodes, such as
					// comments or text, are skipped.
					if ( 
						( xmlStream.NodeType == XmlNodeType.Element ) &&
						( string.Compare( xmlStream.Name, XmlTags.Stream, true ) == 0 ) &&
						XmlHelper.GetUIntAttribute( xmlStream, XmlTags.Id, out streamID ) &&
						XmlHelper.GetUIntAttribute( xmlStream, XmlTags.PID, out streamPID ) )
					{
						foreach ( SLGStream stream in _streams )
						{
							// Unlike the constructor above, this loop does not break, so every
							// stream with this Id takes the new PID.
							if ( stream.Id ==  streamID )
							{
								// update PID
								stream.PID = streamPID;
							}
						}
					}
				}
			}

            // This runs after _device is resolved from the graph, since UpdateObjectString reads
            // the device's Id, Graph and Server names.
            UpdateBriefInfo( );
            UpdateObjectString( );

			// add to device
			_device.OutputPrograms.Add( this );
		}
		
		#endregion

		#region Internal Methods

		/// <summary>
		/// Builds the XML that names this program by its id, device id, graph name and server name.
		/// It is passed as the first argument to every scheduler request. SetConfiguration does not
		/// change any of these values, so it does not call this method again.
		/// </summary>
		internal void UpdateObjectString( )
		{
			// build XML string
			XmlDocument xmlDoc = new XmlDocument( );
			XmlNode outputProgramNode = xmlDoc.AppendChild( xmlDoc.CreateElement( XmlTags.OutputProgram ) );

			XmlHelper.AppendAttribute( outputProgramNode, XmlTags.Id, _id );
			XmlHelper.AppendAttribute( outputProgramNode, XmlTags.OutputDevice, _device.Id );

			// graph name
			XmlHelper.AppendAttribute( outputProgramNode, XmlTags.Graph, _device.Graph.Name );
			// server name
			XmlHelper.AppendAttribute( outputProgramNode, XmlTags.Server, _device.Graph.Server.Name );

			_xmlObjString = XmlHelper.WriteToString( xmlDoc );
		}

		private void UpdateBriefInfo( )
		{
			// For example, name "News" and index 3 give "Name: News\nNumber: 3".
			_briefInfo = "Name: " + _name + "\nNumber: " + _index.ToString( ); 
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Device, which the program belongs to ouput proframs collectio
		/// </summary>
		public SLGOutputDevice Device
		{
			get { return _device; }
		}

		/// <summary>
		/// Program's name
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Program's provider
		/// </summary>
		public string Provider
		{
			get { return _provider; }
		}

		public uint PidPCR
		{
			get { return _pidPCR; }
			set { _pidPCR = value; }
		}

		public uint PID
		{
			get { return _pid; }
			set { _pid = value; }
		}

		public uint Index
		{
			get { return _index; }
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
		/// Returns an enumerator over the list as it is now. UpdateStreams swaps in a new list, and
		/// SetUninitialized clears this one; after Clear, an enumerator already in use throws on
		/// its next MoveNext.
		/// </summary>
		public IEnumerator<SLGStream> GetStreamEnumerator( )
		{
			return _streams.GetEnumerator( );
		}

		#endregion

		#region Public Methods

		public override string ToString( )
		{
			// Name "News" with index 3 gives "News, 3"; a null or empty name gives just "3".
			if ( string.IsNullOrEmpty ( Name ) )
			{
				return _index.ToString( );
			}
			else
			{
				return Name + ", " + _index.ToString( );
			}
		}

		#endregion

		#region ISLGOutputProgram Members

		/// <summary>
		/// This COM form gives a non-generic enumerator over the same list and always returns 0.
		/// </summary>
		public int GetStreamEnumerator( out IEnumerator streamEnum )
		{
			streamEnum = _streams.GetEnumerator( );

			return 0;
		}

		/// <summary>
		/// Sends a set-configuration request for this program and returns 0 on success. It returns
		/// E_INVALIDARG for bad arguments, and E_FAIL when the scheduler refuses or any exception
		/// is swallowed. Local fields change only after the scheduler succeeds, so a failed call
		/// leaves the program as it was.
		/// </summary>
		public int SetConfiguration( string name, string provider,
			uint index, uint pid, uint[] inputPIDs, uint[] outputPIDs )
		{
			try
			{
				_errorInfo.Clear( );

				// Only name must be non-empty; provider is not checked. The two PID arrays must be
				// the same length and hold at least one pair, so that each Stream node carries a
				// matching Id and PID.
				if ( ( string.IsNullOrEmpty( name ) ) ||
					( inputPIDs == null ) || ( outputPIDs == null ) ||
					( inputPIDs.Length < 1 ) || ( inputPIDs.Length != outputPIDs.Length ) )
				{
					// invalid arg
					return unchecked( (int) 0x80070057L );
				}

				// build XML request
				XmlDocument xmlDoc = new XmlDocument( );

				// root node
				XmlNode requestNode = xmlDoc.AppendChild( xmlDoc.CreateElement( XmlTags.Request ) );
				// set attribute
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.SetConfiguration );

				// set attributes for the program
				XmlHelper.AppendAttribute( requestNode, XmlTags.Name, name );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Provider, provider );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Number, index.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.PID, pid.ToString( ) );

				for ( int i = 0; i < inputPIDs.Length; i++ )
				{
					// build next stream node
					XmlNode streamNode = requestNode.AppendChild( xmlDoc.CreateElement( XmlTags.Stream ) );

					// set id
					XmlHelper.AppendAttribute( streamNode, XmlTags.Id, inputPIDs[i].ToString( ) );
					// set PID
					XmlHelper.AppendAttribute( streamNode, XmlTags.PID, outputPIDs[i].ToString( ) );
				}

				string request;
				string response = string.Empty;
				request = XmlHelper.WriteToString( xmlDoc );

				// _errorInfo was cleared at the start, so anything GetLastErrorInfo reports
				// afterwards comes from this request.
				if ( _scheduler.ProcessRequest( _xmlObjString, request, out response , _errorInfo ) )
				{
					// process output PIDs
					_name	 = name;
					_index	 = index;
					_pid	 = pid;

					// update streams
					for ( int i = 0; i < inputPIDs.Length; i++ )
					{
						// The same mapping as the constructor: the first stream whose Id equals
						// inputPIDs[i] takes outputPIDs[i]. Ids with no matching stream are
						// ignored locally.
						foreach ( SLGStream stream in _streams )
						{
							if ( stream.Id == inputPIDs[i] )
							{
								stream.PID = outputPIDs[i];
								break;
							}
						}
					}

					// update flag
					_isInitialized = true;

					// The brief info is rebuilt because _name and _index may have changed; the
					// object string stays as it is.
					UpdateBriefInfo( );

					return 0;
				}
			}
			catch
			{
			}

			return unchecked( (int) 0x80004005L );
		}

		/// <summary>
		/// Same flow as SetConfiguration, except that it also sends the PCR PID and stores it once
		/// the scheduler succeeds.
		/// </summary>
		public int SetConfiguration2( string name, string provider,
			uint index, uint pid, uint pidPCR, uint[] inputPIDs, uint[] outputPIDs )
		{
			try
			{
				_errorInfo.Clear( );

				if ( ( string.IsNullOrEmpty( name ) ) ||
					( inputPIDs == null ) || ( outputPIDs == null ) ||
					( inputPIDs.Length < 1 ) || ( inputPIDs.Length != outputPIDs.Length ) )
				{
					// invalid arg
					return unchecked( (int) 0x80070057L );
				}

				// build XML request
				XmlDocument xmlDoc = new XmlDocument( );

				// root node
				XmlNode requestNode = xmlDoc.AppendChild( xmlDoc.CreateElement( XmlTags.Request ) );
				// set attribute
				XmlHelper.AppendAttribute( requestNode, XmlTags.Request, XmlTags.SetConfiguration );

				// set attributes for the program
				XmlHelper.AppendAttribute( requestNode, XmlTags.Name, name );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Provider, provider );
				XmlHelper.AppendAttribute( requestNode, XmlTags.Number, index.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.PID, pid.ToString( ) );
				XmlHelper.AppendAttribute( requestNode, XmlTags.PIDPCR, pidPCR.ToString( ) );

				for ( int i = 0; i < inputPIDs.Length; i++ )
				{
					// build next stream node
					XmlNode streamNode = requestNode.AppendChild( xmlDoc.CreateElement( XmlTags.Stream ) );

					// set id
					XmlHelper.AppendAttribute( streamNode, XmlTags.Id, inputPIDs[i].ToString( ) );
					// set PID
					XmlHelper.AppendAttribute( streamNode, XmlTags.PID, outputPIDs[i].ToString( ) );
				}

				string request;
				string response = string.Empty;
				request = XmlHelper.WriteToString( xmlDoc );

				if ( _scheduler.ProcessRequest( _xmlObjString, request, out response , _errorInfo ) )
				{
					// process output PIDs
					_name	 = name;
					_index	 = index;
					_pid	 = pid;
					_pidPCR  = pidPCR;

					// update streams
					for ( int i = 0; i < inputPIDs.Length; i++ )
					{
						foreach ( SLGStream stream in _streams )
						{
							if ( stream.Id == inputPIDs[i] )
							{
								stream.PID = outputPIDs[i];
								break;
							}
						}
					}

					// update flag
					_isInitialized = true;

					// update brief info
					UpdateBriefInfo( );

					return 0;
				}
			}
			catch
			{
			}

			return unchecked( (int) 0x80004005L );
		}

		/// <summary>
		/// Returns 1 when no error is recorded (code 0) and 0 when there is error info to read. The
		/// description text comes from the scheduler's table for the code.
		/// </summary>
		public int GetLastErrorInfo( out int code, out string description, out string details )
		{
			code		= _errorInfo.code;
			description	= _scheduler.GetErrorString( _errorInfo.code );
			details		= _errorInfo.details;

			if ( _errorInfo.code == 0 )
			{
				return 1;
			}

			return 0;
		}

        /// <summary>
        /// Clears any earlier error, sets statistics to null and returns E_FAIL.
        /// </summary>
        public int GetStatistics( out string statistics )
        {
            _errorInfo.Clear();
            statistics = null;
            return unchecked( (int)0x80004005L);
        }
	    #endregion

		#region House-keeping functions
	
		/// <summary>
		/// Marks the program as needing configuration again and drops every stream, so enumerators
		/// see an empty list until UpdateStreams refills it.
		/// </summary>
		internal void SetUninitialized( )
		{
			_isInitialized = false;

			_streams.Clear( );
		}

		/// <summary>
		/// Rebuilds the stream list in the input program's order, keeping only streams with
		/// UsageFlag set. An existing stream object whose Id equals the input PID is reused, so its
		/// mapped output PID survives. Streams no longer present in the input program are dropped.
		/// </summary>
		internal void UpdateStreams( SLGInputProgram program )
		{
			// collect new collection of streams
			List<SLGStream> updatedStreams = new List<SLGStream>( );

			IEnumerator<SLGStream> streamEnum = program.GetStreamsEnumerator( );

			for ( streamEnum.Reset( ); streamEnum.MoveNext( ); )
			{
				// add only names, which match given criteria
				if ( streamEnum.Current.UsageFlag )
				{
					bool preserved = false;

					// find saved stream
					foreach ( SLGStream stream in _streams )
					{
						if ( stream.Id == streamEnum.Current.PID )
						{
							// preserve PID
							updatedStreams.Add( stream );
							preserved = true;
							break;
						}
					}

					// A newly seen stream starts with an identity mapping, which leaves the
					// program uninitialized until a new configuration maps it. For example, if the
					// old list held Id 256 mapped to 512 and the input now has 256 and 300, then
					// 256 keeps 512, 300 maps to 300, and _isInitialized becomes false.
					if ( preserved == false )
					{
						// add
						updatedStreams.Add( new SLGStream( streamEnum.Current.PID, streamEnum.Current.PID,
							streamEnum.Current.MajorType, null, streamEnum.Current.UsageFlag, streamEnum.Current.Name,
							streamEnum.Current.IsScrambled, streamEnum.Current.ServiceType, streamEnum.Current.IsRunning ) );

						// set as uninitialized
						_isInitialized = false;
					}
				}
			}

			// rewrite the streams collection
			_streams = updatedStreams;
		}

		#endregion
	}
}
