/*
 * Declares the managed COM interop surface of a native graph engine: interfaces for building,
 * starting and stopping graphs, and for reaching devices, licences, parsers, programs and streams,
 * plus the enums and struct passed through them. None of the interfaces has a managed body, and
 * each call is routed by the runtime to the native object's vtable. The Guids, method order and
 * signatures must therefore match the native side exactly. Several methods hand back plain
 * IUnknown objects, and a C# cast to one of these interfaces performs a QueryInterface for its
 * Guid. Strings cross as BSTRs, and failing HRESULTs surface as exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace SLGraphInstanceLib
{
	/// <summary>
	/// The ulong mask parameters carry the full 64 bits whatever the bitness of the calling
	/// process, while the priority value is a 32-bit uint.
	/// </summary>
	[ComImport]
	[Guid("0C7A67DD-E962-4DA9-9DFC-7E3EA51C0FE8")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLAffinityMaskEx : ISLAffinityMask
	{
		/// <summary>
		/// Without PreserveSig the runtime checks the native HRESULT and throws an exception on a
		/// failure code, so an out value is only meaningful when the call returns normally.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetPriorityClass(out uint pdwPriority);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetPriorityClass([In] uint dwPriority);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetProcessAffinityMask64(out ulong pnProcessMask, out ulong pnSystemMask);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetProcessAffinityMask64([In] ulong nProcessMask);
	}

	[ComImport]
	[Guid("C207F3FA-1496-473E-A89A-A3F6CA6E518E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLClockOwner
	{
		/// <summary>
		/// The marshaller passes the object's IUnknown pointer, so the parameter carries no
		/// interface type on the managed side and any COM object compiles here.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetOwner([In][MarshalAs(UnmanagedType.IUnknown)] object pDevice);
	}

	[ComImport]
	[Guid("572A8CAB-9A1A-443D-8176-37B5B12A385C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLDSDProgramInfo2 : ISLDSDProgramInfo
	{
		/// <summary>
		/// This count is a signed int, while ISLProgram and ISLOutputProgram return uint counts
		/// with uint indices. Loops over each interface should use its own integer type.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int GetCountStream();

		/// <summary>
		/// Seven values come back from one call. pbScrambled is a 32-bit int with no bool
		/// conversion, and the name arrives as a BSTR that the marshaller turns into a string and
		/// frees.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetProgramInfoEx(out int plNumberProgram, out ushort pwPmtPid, out ushort pwPcrPid, [MarshalAs(UnmanagedType.BStr)] out string pbstrName, out int pbScrambled, out byte pbServiceType, out byte pbRunningStatus);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetStreamInfoByIndexEx([In] int lIndex, out ushort wlPid, out int plStreamType, [MarshalAs(UnmanagedType.BStr)] out string pbstrLang, out int plAvrBitRate);
	}

	[ComImport]
	[Guid("CD1F8D11-41AD-4699-AB5E-6F7C0E9B364A")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLDSDProgramInfo3 : ISLDSDProgramInfo2
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetEncoderConfigByPid([In] ushort wPid, [MarshalAs(UnmanagedType.BStr)] out string pbstrConfig);
	}

	[ComImport]
	[Guid("3585B09B-AD64-4B7F-9705-67FDDA355A54")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLDeviceStatistics
	{
		/// <summary>
		/// The managed return value maps to the native method's final out parameter, and the native
		/// return itself is the HRESULT checked by the runtime.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetStatistics([In][MarshalAs(UnmanagedType.IUnknown)] object pPersist);
	}

	/// <summary>
	/// State of an engine graph as GetState reports it.
	/// </summary>
	public enum SLGraphState
	{
		/// <summary>
		/// Implicit numbering makes GS_STOPPED 0 and GS_RUNNING 1. The enum keeps the default int
		/// size, so GetState reads a 32-bit value.
		/// </summary>
		GS_STOPPED,
		GS_RUNNING
	}

	/// <summary>
	/// With InterfaceIsIUnknown, the members map to vtable slots in declaration order after the
	/// three IUnknown slots. Inserting or reordering a method here shifts every later call to the
	/// wrong native entry.
	/// </summary>
	[ComImport]
	[Guid("A59FC2B8-D173-4C06-86BA-0D3CFA5703CE")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLGraph
	{
		/// <summary>
		/// The licence is passed as an untyped IUnknown, so an SLLicence obtained from
		/// ISLLicenceMgr.GetLicenceByIndex fits the parameter as it is.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddLicence([In][MarshalAs(UnmanagedType.IUnknown)] object pLicence);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumInputDevice GetEnumInputDevice();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddInputDevice([In][MarshalAs(UnmanagedType.IUnknown)] object pInputDevice);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RemoveInputDevice([In][MarshalAs(UnmanagedType.IUnknown)] object pInputDevice);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumOutputDevice GetEnumOutputDevice();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddOutputDevice([In][MarshalAs(UnmanagedType.IUnknown)] object pOutputDevice);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumTitleEngine GetEnumTitleEngine();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumEncoder GetEnumEncoder();

		/// <summary>
		/// Start and Stop return nothing beyond their HRESULT, so a failure appears only as an
		/// exception, and GetState is the way to read the resulting SLGraphState.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Start();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Stop();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		SLGraphState GetState();
	}

	[ComImport]
	[Guid("4F6C918C-ACCB-489E-9D4A-F31D8303A1A2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLGraph2 : ISLGraph
	{
		/// <summary>
		/// This method is reachable only through ISLGraph2. Casting a graph object to it queries
		/// for its Guid and throws InvalidCastException if the native object does not expose it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumSplicer GetEnumSplicer();
	}

	[ComImport]
	[Guid("36B09938-DDD4-4163-8AAF-DE82B214EE5B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLOutputProgram
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		uint GetCountStream();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLStream GetStreamByIndex([In] uint lIndex);

		/// <summary>
		/// The device comes back as a bare IUnknown object, and a cast to a device interface is
		/// needed before any of its methods can be called.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object GetOutputDevice();
	}

	[ComImport]
	[Guid("D2CC6211-218A-4EFE-BC70-C6C76147B90B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLParser
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void InitParser();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Begin();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void End();

		/// <summary>
		/// The result is a plain int with no bool marshalling applied.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int IsReady();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumProgram GetEnumProgram();
	}

	[ComImport]
	[Guid("7F661BF3-A69A-48FC-B26B-447B16400720")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLProgram
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		uint GetInputNumber();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		uint GetCountStream();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLStream GetStreamByIndex([In] uint lIndex);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object GetInputDevice();

		/// <summary>
		/// The struct goes by reference but is marked In, so the native side receives a pointer to
		/// a marshalled copy whose BSTR fields are allocated for the call. Changes the native side
		/// makes are not copied back.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddOutputDevice([In] ref tagSLProgramInfo pProgramInfo, [In][MarshalAs(UnmanagedType.IUnknown)] object pDevice);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLEnumOutputProgram GetEnumOutputProgram();

		/// <summary>
		/// Unlike the IUnknown device parameters, the title engine is marshalled as a typed
		/// interface pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddTitleEngine([In][MarshalAs(UnmanagedType.Interface)] SLTitleEngine pTitleEngine);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddEncoder([In][MarshalAs(UnmanagedType.Interface)] SLEncoder pEncoder);
	}

	[ComImport]
	[Guid("4E9C8B75-9640-4603-BF17-23139690ED78")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLProgram2 : ISLProgram
	{
		/// <summary>
		/// As with GetEnumSplicer, splicers are added only through the ISLProgram2 cast of a
		/// program object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddSplicer([In][MarshalAs(UnmanagedType.Interface)] SLSplicer pSplicer);
	}

	[ComImport]
	[Guid("B5AF155F-CCCB-4E25-8457-734A84A56164")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLStream
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		uint GetStreamPID();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetStreamPID([In] uint dwStreamPID);

		/// <summary>
		/// The flag is a 32-bit int with no bool conversion on the managed side.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetUsed([In] int bUsed);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetLang([In][MarshalAs(UnmanagedType.BStr)] string bstrLang);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetLang();
	}

	[ComImport]
	[Guid("B7B2599D-CD1E-413C-9CD1-B14C4E2B376E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLSystemInfo
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		uint GetCurrentProcessId();
	}

	public enum SLTitleEngineType
	{
		/// <summary>
		/// Implicit numbering gives SL_TitleEngine_SD the value 0 and SL_TitleEngine_HD the value
		/// 1.
		/// </summary>
		SL_TitleEngine_SD,
		SL_TitleEngine_HD
	}

	public enum SLTypeEncoder
	{
		/// <summary>
		/// Values run from 0 for SL_ENCODER_AVC to 8 for SL_ENCODER_AVC_NVIDIA_CUDA. Inserting a
		/// member anywhere but the end renumbers every later one and breaks agreement with native
		/// values.
		/// </summary>
		SL_ENCODER_AVC,
		SL_ENCODER_MPEG2,
		SL_ENCODER_HEVC,
		SL_ENCODER_AVC_INTEL_QS,
		SL_ENCODER_MPEG2_INTEL_QS,
		SL_ENCODER_HEVC_INTEL_QS,
		SL_ENCODER_AVC_BC,
		SL_ENCODER_HEVC_NVIDIA_CUDA,
		SL_ENCODER_AVC_NVIDIA_CUDA
	}

	/// <summary>
	/// Field order and Pack = 4 fix the native layout. In a 64-bit process the two BSTR pointers
	/// sit at offsets 0 and 8, then the three 4-byte fields at 16, 20 and 24, for 28 bytes with no
	/// trailing padding. In a 32-bit process the offsets are 0, 4, 8, 12 and 16, for 20 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct tagSLProgramInfo
	{
		/// <summary>
		/// During marshalling each string becomes a pointer-sized BSTR.
		/// </summary>
		[MarshalAs(UnmanagedType.BStr)]
		public string bstrName;

		[MarshalAs(UnmanagedType.BStr)]
		public string bstrProvider;

		public uint ulNumber;

		public uint dwProgramID;

		public int nUserDefPCRPID;
	}
}
namespace SLGraphServiceLib
{
	/// <summary>
	/// Both methods exchange a single BSTR, and the managed side does no parsing or checking of its
	/// text.
	/// </summary>
	[ComImport]
	[Guid("A08E994C-8AD8-4985-81D5-CF95061F5D91")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLConfig
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Set([In][MarshalAs(UnmanagedType.BStr)] string bstr);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string Get();
	}

	[ComImport]
	[Guid("905803D4-F895-4C07-8BF6-8CE9E1738370")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLDeviceMgr
	{
		/// <summary>
		/// Both counts, and the lIndex parameters of the getters below, are signed ints.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int GetCountInputDevice();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int GetCountOutputDevice();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLInputDevice GetInputDeviceByIndex([In] int lIndex);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLOutputDevice GetOutputDeviceByIndex([In] int lIndex);
	}

	[ComImport]
	[Guid("CE07E88D-7EFA-4FFC-AB83-BC1B7E4BA6D4")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLGraphMgr
	{
		/// <summary>
		/// The new graph is returned as a bare IUnknown, so callers cast it to ISLGraph or
		/// ISLGraph2 before use.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object CreateGraphByName([In][MarshalAs(UnmanagedType.BStr)] string bstrGraphName);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object GetGraphByName([In][MarshalAs(UnmanagedType.BStr)] string bstrGraphName);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int GetCountGraph();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void DeleteGraphByName([In][MarshalAs(UnmanagedType.BStr)] string bstrGraphName);

		/// <summary>
		/// A graph can be deleted either by its object here or by name through DeleteGraphByName.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void DeleteGraph([In][MarshalAs(UnmanagedType.IUnknown)] object pGraph);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetNameByIndex([In] int lIndex);
	}

	[ComImport]
	[Guid("E0851B8F-598F-4C1F-B91E-61F93915B886")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLInputDevice
	{
		/// <summary>
		/// The two names come back as BSTRs freed by the marshaller. pslTypeDevice can hold
		/// TD_UNKNOWN (-1) as well as the non-negative members.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetDeviceInfo([MarshalAs(UnmanagedType.BStr)] out string bstrFilterName, [MarshalAs(UnmanagedType.BStr)] out string bstrDisplayName, out SLTypeDevice pslTypeDevice);
	}

	[ComImport]
	[Guid("AF95100D-349D-4075-BEF0-6D9680AEC05E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLInputDeviceEx
	{
		/// <summary>
		/// This extended interface gives the finer SLSubtypeDevice classification, queried from a
		/// device object by casting it to this interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetSubtypeDevice(out SLSubtypeDevice plSubtypeDevice);
	}

	[ComImport]
	[Guid("D53CEC92-0F36-4076-9412-53336B33A3FE")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLLicence
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetLicenceName();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		SLTypeLicence GetLicenceType();
	}

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("9970C327-C917-4AE0-924E-FDC87ECF1E3F")]
	public interface ISLLicenceMgr
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int GetCountLicence();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		SLLicence GetLicenceByIndex([In] int lIndex);
	}

	[ComImport]
	[Guid("9ECDDC64-7C76-409B-B6E0-6D47CD5E8637")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLOutputDevice
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetDeviceInfo([MarshalAs(UnmanagedType.BStr)] out string bstrFilterName, [MarshalAs(UnmanagedType.BStr)] out string bstrDisplayName, out SLTypeDevice pslTypeDevice);
	}

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("B5A69D08-1EAA-4D73-8EB6-78EAAC9BC806")]
	public interface ISLOutputDeviceEx
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetSubtypeDevice(out SLSubtypeDevice plSubtypeDevice);
	}

	[ComImport]
	[Guid("5C54FC90-5384-4E9F-8B8B-D11B37984CD5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLPersist
	{
		/// <summary>
		/// The Guid return value maps to the native method's final out parameter, with the HRESULT
		/// checked by the runtime.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		Guid GetClassID();
	}

	/// <summary>
	/// The first nine members match SLTypeDevice by number, from STD_CAPTURE_RAW 0 to
	/// STD_RENDER_RAW_TS 8. The rest continue from STD_CAPTURE_DV 9 to STD_RENDER_RAW_TS_EX 13,
	/// values that SLTypeDevice does not define.
	/// </summary>
	public enum SLSubtypeDevice
	{
		STD_CAPTURE_RAW,
		STD_CAPTURE_ASI,
		STD_CAPTURE_NET,
		STD_RENDER_RAW,
		STD_RENDER_ASI,
		STD_RENDER_NET,
		STD_CAPTURE_DVB,
		STD_CAPTURE_RAW_TS,
		STD_RENDER_RAW_TS,
		STD_CAPTURE_DV,
		STD_CAPTURE_HTC,
		STD_CAPTURE_RAW_TS_EX,
		STD_CAPTURE_DVB_TS_EX,
		STD_RENDER_RAW_TS_EX
	}

	public enum SLTypeDevice
	{
		TD_CAPTURE_RAW,
		TD_CAPTURE_ASI,
		TD_CAPTURE_NET,
		TD_RENDER_RAW,
		TD_RENDER_ASI,
		TD_RENDER_NET,
		TD_CAPTURE_DVB,
		TD_CAPTURE_RAW_TS,
		TD_RENDER_RAW_TS,
		/// <summary>
		/// Only this member is set explicitly. The others count up from 0, so TD_RENDER_RAW_TS is 8
		/// and -1 sits apart from them.
		/// </summary>
		TD_UNKNOWN = -1
	}
}
