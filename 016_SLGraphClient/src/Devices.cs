/*
 * Declares two COM interfaces, one for input devices and one for output devices, each with its own
 * GUID and an IUnknown-only layout. Both expose the owning SLGGraph, a name, an SLGDeviceType, an
 * initialized flag and a brief text, and both share the GetConfiguration, SetConfiguration and
 * UpdateConfiguration trio. Methods return an int and hand objects back through out parameters.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("78BCFC6A-5B2D-4da7-A35D-11C9A98B2ADA")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGInputDevice
    {
        SLGGraph Graph
        {
            get;
        }
        string Name
        {
            get;
        }
        SLGDeviceType DeviceType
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
        int GetConfiguration(out string configuration);
        int SetConfiguration(string displayName, SLGDeviceType deviceType, string configuration);
        int UpdateConfiguration();
        int GetInputProgramsEnumerator(out IEnumerator progEnum);
        int AddInputProgram(string name, uint index, uint[] pids, bool[] usageFlags, out SLGInputProgram program);
        int RemoveInputProgram(SLGInputProgram program);
    }

    [Guid("D0A96A8C-1DAB-4112-95F3-BD9EFC40E3B7")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGOutputDevice
    {
        SLGGraph Graph
        {
            get;
        }
        string Name
        {
            get;
        }
        SLGDeviceType DeviceType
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
        int GetConfiguration(out string configuration);
        int SetConfiguration(string displayName, SLGDeviceType deviceType, string configuration);
        int UpdateConfiguration();
        int GetProgamByIndex(uint index, out SLGOutputProgram program);
    }
}
