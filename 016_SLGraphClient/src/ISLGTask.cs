/*
 * Declares the COM interface for a task with a name and an SLGTaskState that holds a list of
 * SLGGraph objects. Graphs are added and removed one at a time. The list is refreshed by
 * UpdateGraphsList and read through an enumerator. SetGraphDependencies assigns an array of graphs
 * as one graph's dependencies.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml.Serialization;

namespace SLGraphClient
{
    [Guid("82BF2FE6-251A-4583-8015-C762394D1186")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGTask
    {
        string Name
        {
            get;
        }
        SLGTaskState State
        {
            get;
        }
        int SetConfiguration(string taskName);
        int GetGraphsEnumerator(out IEnumerator graphEnum);
        int UpdateGraphsList();
        int AddGraph(SLGGraph graph);
        int RemoveGraph(SLGGraph graph);
        int SetGraphDependencies(SLGGraph graph, SLGGraph[] dependencies);
    }
}
