/*
 * Declares the COM interfaces for programs and their streams. An input program belongs to an
 * SLGInputDevice and owns title engines, encoders and output programs, plus splicers through
 * ISLGInputProgram3. ISLGInputProgram2 and ISLGOutputProgram2 add variants that take a separate
 * pidPCR. An output program belongs to an SLGOutputDevice and holds a name, a provider, an index
 * and PID arrays. ISLGProgram describes a program by index and input device, and ISLGSLGStream
 * describes a stream by major type, PID and usage flag.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("E00B308F-4584-4191-A663-0DDBC554D261")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGInputProgram
    {
        SLGInputDevice Device
        {
            get;
        }
        string Name
        {
            get;
        }
        uint Index
        {
            get;
        }
        bool IsInitialized
        {
            get;
        }
        string BriefInfo
        {
            get;
        }
        int GetStreamsEnumerator(out IEnumerator streamEnum);
        /// <summary>
        /// SetConfiguration takes the same name, index, pids and usageFlags arguments as
        /// ISLGInputDevice.AddInputProgram, so a program's creation arguments and its
        /// reconfiguration arguments have the same shape.
        /// </summary>
        int SetConfiguration(string name, uint index, uint[] pids, bool[] usageFlags);
        int GetTitleEnginesEnumerator(out IEnumerator teEnum);
        int AddTitleEngine(SLGTitleEngineType type, string configuration, out SLGTitleEngine titleEngine);
        int RemoveTitleEngine(SLGTitleEngine titleEngine);
        int GetEncodersEnumerator(out IEnumerator encoderEnum);
        /// <summary>
        /// AddEncoder takes a type, a preset and configuration text separately for video and for
        /// audio, and returns one SLGEncoder for both.
        /// </summary>
        int AddEncoder(SLGEncoderType videoType, SLGEncoderPreset videoPreset, string videoConfig, SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfig, out SLGEncoder encoder);
        int RemoveEncoder(SLGEncoder encoder);
        int GetOutputProgramsEnumerator(out IEnumerator progEnum);
        int GetOutputProgram(SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram);
        /// <summary>
        /// AddOutputProgram has the same signature here as on ISLGSplicer and ISLGTitleEngine, so
        /// all three owners create output programs in the same way.
        /// </summary>
        int AddOutputProgram(SLGOutputDevice device, uint index, uint pid, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program);
        int RemoveOutputProgram(SLGOutputProgram outputProgram);
    }

    /// <summary>
    /// Has its own GUID, so callers query for ISLGInputProgram2 to reach AddOutputProgram2 while
    /// ISLGInputProgram keeps its layout.
    /// </summary>
    [Guid("5279EF19-6D63-495b-B30D-3FA9A0DBD70F")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGInputProgram2
    {
        int AddOutputProgram2(SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program);
    }

    [Guid("CBEF1E13-E658-47c5-81BD-4194C5EBF355")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGInputProgram3
    {
        /// <summary>
        /// ISLGInputProgram3 adds splicer management; AddSplicer takes only configuration text and
        /// returns the new SLGSplicer.
        /// </summary>
        int GetSplicersEnumerator(out IEnumerator encoderEnum);
        int AddSplicer(string configuration, out SLGSplicer splicer);
        int RemoveSplicer(SLGSplicer splicer);
    }

    [Guid("878E1589-DDC1-4ed7-9613-A4FEFFA796C2")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGOutputProgram
    {
        SLGOutputDevice Device
        {
            get;
        }
        string Name
        {
            get;
        }
        string Provider
        {
            get;
        }
        uint Index
        {
            get;
        }
        bool IsInitialized
        {
            get;
        }
        string BriefInfo
        {
            get;
        }
        int GetStreamEnumerator(out IEnumerator streamEnum);
        int SetConfiguration(string name, string provider, uint index, uint pid, uint[] inputPIDs, uint[] outputPIDs);
    }

    [Guid("DE52219E-9008-438d-9485-7B43F458E7A0")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGOutputProgram2
    {
        /// <summary>
        /// SetConfiguration2 repeats SetConfiguration's arguments with pidPCR inserted after pid.
        /// </summary>
        int SetConfiguration2(string name, string provider, uint index, uint pid, uint pidPCR, uint[] inputPIDs, uint[] outputPIDs);
    }

    [Guid("8B3C4EE8-78EA-4a34-8A13-25266DCD3C7D")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGProgram
    {
        uint Index
        {
            get;
        }
        SLGInputDevice InputDevice
        {
            get;
        }
        int GetStreamsEnumerator(out IEnumerator streamEnum);
    }

    [Guid("AFC479ED-8870-45b1-8283-C750DF97937E")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGSLGStream
    {
        string MajorType
        {
            get;
        }
        uint PID
        {
            get;
        }
        bool UsageFlag
        {
            get;
        }
    }
}
