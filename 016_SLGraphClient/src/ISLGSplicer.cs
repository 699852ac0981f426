/*
 * Declares the COM interface for a splicer. It reports its name, configuration text, initialized
 * flag, owning SLGGraph and a brief text, and it manages output programs, each tied to an
 * SLGOutputDevice and an index.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("F0AA4A2A-DE5E-4a06-B312-E535FDADD9BB")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGSplicer
    {
        string Name
        {
            get;
        }
        string Configuration
        {
            get;
        }
        bool IsInitialized
        {
            get;
        }
        SLGGraph Graph
        {
            get;
        }
        string BriefInfo
        {
            get;
        }
        int GetConfiguration(out string configuration);
        int SetConfiguration(string config);
        int UpdateConfiguration();
        int GetOutputProgramsEnumerator(out IEnumerator progEnum);
        int GetOutputProgram(SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram);
        int AddOutputProgram(SLGOutputDevice device, uint index, uint pid, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program);
        /// <summary>
        /// AddOutputProgram2 takes the same arguments as AddOutputProgram, with a separate pidPCR
        /// value placed after pid; both return the created program through an out parameter.
        /// </summary>
        int AddOutputProgram2(SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program);
        int RemoveOutputProgram(SLGOutputProgram outputProgram);
    }
}
