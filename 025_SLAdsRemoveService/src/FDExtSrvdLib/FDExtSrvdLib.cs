/*
 * Declares managed mirrors of a native capture library's structures, enums and a COM interface, so
 * that video field data, timing and board video parameters can be marshaled across interop. Field
 * order, packing and enum values must match the native side exactly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	/// <summary>
	/// Sequential layout with 8-byte packing aligns the doubles on 8-byte boundaries after the two
	/// ints; adding or reordering fields shifts every later offset that native code reads.
	/// </summary>
	[StructLayoutAttribute(LayoutKind.Sequential, Pack = 8)]
	public struct CBoardVideoParams
	{
		public int m_DX;

		public int m_DY;

		public double m_FrameRate;

		public double m_UpperFieldTimerShift;

		public double m_LowerFieldTimerShift;

		public int m_UpperFirst;
	}

	/// <summary>
	/// Values run 0 to 3 in declaration order and are passed as DataFormat to FDReadVideoFieldData,
	/// so inserting a member renumbers the rest.
	/// </summary>
	public enum CFDCaptureVideoFormat
	{
		FDCaptureVideoFormat_BGRA,
		FDCaptureVideoFormat_BGR,
		FDCaptureVideoFormat_UYVY,
		FDCaptureVideoFormat_YUY2
	}

	public enum CFDObjType
	{
		FDObjType_Any,
		FDObjType_Board,
		FDObjType_VideoSrc,
		FDObjType_VideoOut,
		FDObjType_TitleTarget,
		FDObjType_ASISrc,
		FDObjType_RawASISrc,
		FDObjType_ASIOut,
		FDObjType_RawASIOut,
		FDObjType_VideoMixSrc,
		FDObjType_VideoPreviewSrc,
		FDObjType_VideoStereoSrc,
		FDObjType_WatchDog,
		FDObjType_GenlockSrc,
		FDObjType_ColorKeyer,
		FDObjType_AudioSrc,
		FDObjType_AudioMixSrc,
		FDObjType_SoundOut,
		FDObjType_AudioAuxSrc,
		FDObjType_RawSDISrc,
		FDObjType_SyncGen,
		FDObjType_FreeRunVideoSrc,
		FDObjType_FreeRunAudioSrc,
		/// <summary>
		/// Comes after FreeRunAudioSrc, so its value, 23, equals the number of object types
		/// declared before it.
		/// </summary>
		FDObjType_Total
	}

	/// <summary>
	/// Packed to 4 bytes, unlike CBoardVideoParams; each ushort array is laid out inline as 128
	/// elements.
	/// </summary>
	[StructLayoutAttribute(LayoutKind.Sequential, Pack = 4)]
	public struct CFDObjectInfo
	{
		public int m_Valid;

		public CFDObjType m_FDObjType;

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_FDObjRegName;

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_FDObjName;

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_FDObjFriendlyName;

		public int m_BoardIndex;

		public int m_IndexInBoard;

		public int m_ObjTypeChannel;

		public int m_SoundChannels;

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_BoardName;

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_BoardType;
	}

	[GuidAttribute("B0DB2F49-3FEC-4547-A259-219C25962984")]
	[ComImportAttribute()]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFDCaptureVideo
	{
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void FDReadVideoFieldData(out byte Buffer, [InAttribute] uint cb, [InAttribute(), OutAttribute()] ref ulong pFrameNumber, out ulong pWSSFlags, [InAttribute()] CFDCaptureVideoFormat DataFormat, [InAttribute()] sbyte UpperField);

		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime);

		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void FDGetVideoParams(out CBoardVideoParams pVideoParams);
	}
}
