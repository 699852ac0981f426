/*
 * Declares the COM interfaces for a graph, a second interface that adds ListProgram, and a graph
 * template. A graph links to its SLGServer and SLGTask, reports an SLGGraphState and a log text,
 * and owns lists of input and output devices. Those lists are refreshed by the Update methods and
 * read through enumerators. A template carries a name and configuration text, is filled by Load,
 * and exposes its own device enumerators.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("5EADE48F-97F5-472f-B28B-0F2953A4F48E")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGGraph
    {
        SLGServer Server
        {
            get;
        }
        string Name
        {
            get;
        }
        SLGTask Task
        {
            get;
        }
        SLGGraphState State
        {
            get;
        }
        string Log
        {
            get;
        }
        int IsDependant(SLGGraph graph, bool recursive);
        int SetConfiguration(string name);
        int Update();
        int Save(string fileName);
        int BeginConfigure();
        int EndConfigure(bool bSave);
        int BeginTransaction();
        int EndTransaction();
        int CancelTransaction();
        int RepairComponents();
        int ParseProgram();
        int CheckChanges();
        int SetCPUUsage(uint processPriority, ulong processAffinityMask);
        int GetCPUUsage(out uint processPriority, out ulong processAffinityMask, out ulong systemAffinityMask);
        int UpdateCPUUsage(out uint processPriority, out ulong processAffinityMask, out ulong systemAffinityMask);
        /// <summary>
        /// Each device side pairs an Update method with an enumerator getter and Add/Remove
        /// methods; AddInputDevice and AddOutputDevice return the new device through their out
        /// parameter.
        /// </summary>
        int UpdateInputDevices();
        int GetInputDevicesEnumerator(out IEnumerator inDevEnum);
        int AddInputDevice(SLGDeviceType type, string name, string configuration, out SLGInputDevice inputDevice);
        int RemoveInputDevice(SLGInputDevice device);
        int UpdateOutputDevices();
        int GetOutputDevicesEnumerator(out IEnumerator outDevEnum);
        int AddOutputDevice(SLGDeviceType type, string name, string configuration, out SLGOutputDevice outputDevice);
        int RemoveOutputDevice(SLGOutputDevice device);
        int UpdateLog();
        int ClearLog();
    }

    /// <summary>
    /// ISLGGraph2 has its own GUID, so callers reach ListProgram by querying for this interface,
    /// not through ISLGGraph.
    /// </summary>
    [Guid("86C8DAEF-763E-473b-8383-4A1AA9AFD093")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGGraph2
    {
        int ListProgram();
    }

    [Guid("9F79933E-F3DC-4f2c-AFE5-310EF40D206E")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGGraphTemplate
    {
        string Name
        {
            get;
        }
        string Configuration
        {
            get;
        }
        int Load(string file);
        int GetOutputDevicesEnumerator(out IEnumerator devEnum);
        int GetInputDevicesEnumerator(out IEnumerator devEnum);
    }
}
