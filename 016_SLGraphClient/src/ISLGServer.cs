/*
 * Declares the COM interface for a server, which has a name and an address. Its licence, graph,
 * device and encoder-type lists each pair an Update method with an enumerator getter. Graphs can
 * be looked up by name, created with or without an SLGGraphTemplate, deleted by name, or loaded
 * from configuration text or a file. The resulting SLGGraph is returned through an out parameter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("D073EA32-C199-4a3e-B152-4D24492A0E16")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGServer
    {
        string Name
        {
            get;
        }
        string Address
        {
            get;
        }
        int UpdateLicences();
        int GetLicencesEnumerator(out IEnumerator licencesEnum);
        int UpdateGraphs();
        int GetGraphsEnumerator(out IEnumerator graphsEnum);
        int GetGraphByName(string graphName, out SLGGraph graph);
        /// <summary>
        /// The two CreateGraph overloads occupy separate slots in the interface layout.
        /// </summary>
        int CreateGraph(string graphName, SLGGraphTemplate template, out SLGGraph graph);
        int CreateGraph(string graphName, out SLGGraph graph);
        int DeleteGraph(string graphName);
        int LoadGraph(string configuration, out SLGGraph graph);
        int LoadGraphFromFile(string fileName, out SLGGraph graph);
        int UpdateOthersGraphs();
        int GetOthersGraphsEnumerator(out IEnumerator graphsEnum);
        int DeleteOthersGraph(string graphName);
        int UpdateInputDevices();
        int GetInputDevicesEnumenator(out IEnumerator devicesEnum);
        int UpdateOutputDevices();
        int GetOutputDevicesEnumenator(out IEnumerator devicesEnum);
        int GetTitleEngineConfiguration(out string configuration);
        int UpdateEncodersTypes();
        int GetEncodersTypesEnumenator(out IEnumerator encoderEnum);
    }
}
