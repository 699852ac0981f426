/*
 * Declares the public contracts for graph components, device types, encoders and encoder types.
 * Most carry fixed GUIDs and IUnknown-based layouts so unmanaged COM callers can use them. Their
 * PreserveSig methods return an int status directly and hand results back through out parameters.
 * ISLGDeviceTypeEx and ISLGEncoder2 are separate interfaces that add a subtype and an
 * output-program call with an extra PID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    /// <summary>
    /// This interface is not COM-attributed; GetStatistics returns an int status and passes the
    /// text through its out parameter.
    /// </summary>
    public interface ISLGComponent
    {
        bool IsInitialized { get; }
        string BriefInfo { get; }

        int GetStatistics(out string statistics);
    }

    /// <summary>
    /// Internal, and unrelated by type to the DeviceType string property of ISLGDeviceType.
    /// </summary>
    enum DeviceType
    {
        ASI,
        Net,
        Raw
    }

    /// <summary>
    /// The GUID is the interface identity COM callers query for, so changing it or reordering
    /// members breaks existing unmanaged clients that rely on the vtable layout.
    /// </summary>
    [Guid("947D879F-F27D-4dc9-8D05-5CEE7ADABC7A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGDeviceType
    {
        string DisplayName { get; }

        string FilterName { get; }

        string DeviceType { get; }

        /// <summary>
        /// With PreserveSig, the int is returned to the caller as is instead of being turned into
        /// an exception, so callers must check it before using the out value.
        /// </summary>
        [PreserveSig]
        int GetConfiguration([Out] out string configuration);

        [PreserveSig]
        int HasConfiguration();

        /// <summary>
        /// The device type string crosses the boundary as a BSTR, and the result comes back through
        /// the out parameter.
        /// </summary>
        [PreserveSig]
        int GetDataType([In, MarshalAs(UnmanagedType.BStr)] string deviceType, [Out] out eDataType dataType);
    }

    [Guid("8DD7FD45-8806-493e-AA0A-5B814F9F069B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGDeviceTypeEx
    {
        string DeviceSubtype { get; }
    }

    [Guid("B967CE99-3EF5-4df1-A8B1-616944144AD4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGEncoder
    {
        string Name { get; }

        SLGEncoderType VideoType { get; }

        SLGEncoderType AudioType { get; }

        SLGEncoderPreset VideoPreset { get; }

        SLGEncoderPreset AudioPreset { get; }

        string VideoConfiguration { get; }

        string AudioConfiguration { get; }

        bool IsInitialized { get; }

        SLGGraph Graph { get; }

        string BriefInfo { get; }

        [PreserveSig]
        int SetConfiguration([In] SLGEncoderType videoType, [In] SLGEncoderPreset videoPreset, [In, MarshalAs(UnmanagedType.BStr)] string videoConfig,
                             [In] SLGEncoderType audioType, [In] SLGEncoderPreset audioPreset, [In, MarshalAs(UnmanagedType.BStr)]string audioConfig);

        [PreserveSig]
        int UpdateConfiguration();

        [PreserveSig]
        int GetOutputProgramsEnumerator([Out] out IEnumerator progEnum);

        [PreserveSig]
        int GetOutputProgram([In] SLGOutputDevice device, [In] uint index, [Out] out SLGOutputProgram outputProgram);

        /// <summary>
        /// The uint arrays are marshalled as SAFEARRAYs of VT_I4, a signed 32-bit type, so each PID
        /// travels as a 4-byte integer.
        /// </summary>
        [PreserveSig]
        int AddOutputProgram([In] SLGOutputDevice device, [In] uint index, [In] uint pid, [In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.BStr)] string provider,
                             [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] uint[] inputPIDs, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] uint[] outputPIDs,
                             [Out] out SLGOutputProgram program);

        [PreserveSig]
        int RemoveOutputProgram([In] SLGOutputProgram outputProgram);
    }

    [Guid("03749622-E9DE-4855-B20D-D5EADC6F50E6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGEncoder2
    {
        /// <summary>
        /// Takes the same arguments as AddOutputProgram plus pidPCR, a separate PID value passed
        /// after pid.
        /// </summary>
        [PreserveSig]
        int AddOutputProgram2([In] SLGOutputDevice device, [In] uint index, [In] uint pid, [In] uint pidPCR, [In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.BStr)] string provider,
                              [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] uint[] inputPIDs, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] uint[] outputPIDs,
                              [Out] out SLGOutputProgram program);
    }

    [Guid("660CC250-4D49-4279-B728-365483156C9B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGEncoderType
    {
        string Name { get; }

        string Configuration { get; }

        [PreserveSig]
        int HasConfiguration();
    }
}
