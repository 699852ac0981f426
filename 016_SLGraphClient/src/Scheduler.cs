/*
 * Declares the COM interface for a scheduler. It offers Initialize with an lcid, Connect and
 * Disconnect with an IsConnected flag, server enumeration and lookup by name, and task creation,
 * deletion, listing and lookup by name. ISLGScheduler2 adds ConnectWithException as a separate
 * interface.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("20762CC4-4437-46d2-9D8D-AFE57A4AF052")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGScheduler
    {
        /// <summary>
        /// The scheduler's single SLGSchedule is exposed read-only, with no setter.
        /// </summary>
        SLGSchedule Schedule
        {
            get;
        }
        bool IsConnected
        {
            get;
        }
        int Initialize(int lcid);
        int Connect(string address);
        int Disconnect();
        int GetServersEnumerator(out IEnumerator serversEnum);
        int GetServer(string serverName, out SLGServer server);
        int UpdateTaskList();
        int CreateTask(string taskName, out SLGTask task);
        int DeleteTask(string taskName);
        int GetTasksEnumerator(out IEnumerator tasksEnum);
        int GetTask(string taskName, out SLGTask task);
    }

    [Guid("051BFC9D-AEAE-41aa-89F0-F3742E674B8F")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGScheduler2
    {
        int ConnectWithException(string address);
    }
}
