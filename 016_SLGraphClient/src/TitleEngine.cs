/*
 * Declares the COM interfaces for a title engine attached to an SLGGraph. It reports a name, an
 * initialized flag, a brief text and an SLGTitleEngineType, and it holds configuration text
 * through the Get/Set/Update trio. It owns encoders and output programs in the same shape as
 * ISLGInputProgram. ISLGTitleEngine2 adds AddOutputProgram2 with a separate pidPCR.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("984C3028-E9D4-4fe9-AEC6-EABF02CF7D63")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGTitleEngine
    {
        SLGGraph Graph
        {
            get;
        }
        string Name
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
        SLGTitleEngineType TitleEngineType
        {
            get;
        }
        int GetConfiguration(out string configuration);
        /// <summary>
        /// SetConfiguration takes the engine type together with the configuration text, the same
        /// pair that ISLGInputProgram.AddTitleEngine passes when it creates an engine.
        /// </summary>
        int SetConfiguration(SLGTitleEngineType type, string configuration);
        int UpdateConfiguration();
        int GetEncodersEnumerator(out IEnumerator encoderEnum);
        int AddEncoder(SLGEncoderType videoType, SLGEncoderPreset videoPreset, string videoConfig, SLGEncoderType audioType, SLGEncoderPreset audioPreset, string audioConfig, out SLGEncoder encoder);
        int RemoveEncoder(SLGEncoder encoder);
        int GetOutputProgramsEnumerator(out IEnumerator progEnum);
        int GetOutputProgram(SLGOutputDevice device, uint index, out SLGOutputProgram outputProgram);
        int AddOutputProgram(SLGOutputDevice device, uint index, uint pid, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program);
        int RemoveOutputProgram(SLGOutputProgram outputProgram);
    }

    [Guid("20C347AA-0022-4088-95D4-C6DB2799A24A")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGTitleEngine2
    {
        /// <summary>
        /// Kept as its own interface with its own GUID, so the layout of ISLGTitleEngine stays as
        /// declared.
        /// </summary>
        int AddOutputProgram2(SLGOutputDevice device, uint index, uint pid, uint pidPCR, string name, string provider, uint[] inputPIDs, uint[] outputPIDs, out SLGOutputProgram program);
    }
}
