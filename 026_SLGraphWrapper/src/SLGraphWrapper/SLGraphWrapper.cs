/*
 * Shared types for the wrapper: a rectangle struct, three internal enums, two COM interfaces built
 * on SLGraphInstanceLib types, and a delegate for handlers that build XML results from an XML
 * request.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceModel;
using SLGraphServiceLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// Structs use sequential layout by default, so this field order is the order of the four ints
    /// when marshaled.
    /// </summary>
    internal struct DsRECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    internal enum GraphCreationPurpose
    {
        Configuration,
        Running,
        /// <summary>
        /// Check has the same value as Configuration (0), so the two compare equal.
        /// </summary>
        Check = Configuration,
    }
    internal enum EncoderDataType
    {
        Video,
        Audio
    }
    internal enum ComponentState
    {
        /// <summary>
        /// Unknown is 0, so a default ComponentState is Unknown.
        /// </summary>
        Unknown,
        NonExistent,
        NotEnoughLicences,
        InvalidConfiguration,
        Created,
    }
    [ComConversionLoss]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("36B09938-DDD4-4163-8AAF-DE82B214EE5B")]
    public interface ISLOutputProgram
    {
        [return: MarshalAs(UnmanagedType.LPStruct)]
        SLGraphInstanceLib.tagSLProgramInfo GetProgramInfo();
        void SetProgramInfo(ref SLGraphInstanceLib.tagSLProgramInfo pProgramInfo);
        uint GetCountStream();
        SLGraphInstanceLib.SLStream GetStreamByIndex(UInt32 lIndex);
        Object GetOutputDevice();
    };

    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("B5AF155F-CCCB-4E25-8457-734A84A56164")]
    public interface ISLStream
    {
        [return: MarshalAs(UnmanagedType.LPStruct)]
        AMMediaType GetMediaType();
        UInt32 GetStreamPID();
    }

    /// <summary>
    /// xmlDocRes comes with xmlResult because new XmlNode objects are created through their owning
    /// XmlDocument.
    /// </summary>
    internal delegate bool RequestProcessingDelegate(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult);
}
