// Engine interop types that SLGraphWrapper.cs lacks: the base interfaces, the coclass and enumerator
// interfaces and the licence type, with the members the wrapper calls.
// The engine's type libraries are not here, so these are plain managed declarations (no IIDs or
// vtable order); a Windows build against the real engine takes them from its type libraries.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// GraphCreationPurpose, EncoderDataType and RequestProcessingDelegate (SLGraphWrapper.cs) are
// internal to the wrapper.
[assembly: InternalsVisibleTo("SLGraphWrapper")]

namespace SLGraphInstanceLib
{
    public interface ISLAffinityMask { }

    public interface ISLDSDProgramInfo { }

    public interface SLStream : ISLStream { }

    public interface SLProgram : ISLProgram2 { }

    public interface SLEncoder
    {
        SLTypeEncoder GetEcoderType();
        SLEnumOutputProgram GetEnumOutputProgram();
    }

    public interface SLTitleEngine
    {
        void AddEncoder(SLEncoder pEncoder);
    }

    public interface SLSplicer { }

    public interface SLOutputProgram : ISLOutputProgram { }

    public interface SLEnumInputDevice
    {
        void Reset();
        void Next(uint celt, out object rgelt, out uint pceltFetched);
    }

    public interface SLEnumOutputDevice
    {
        void Reset();
        void Next(uint celt, out object rgelt, out uint pceltFetched);
    }

    public interface SLEnumTitleEngine
    {
        void Reset();
        void Next(uint celt, out SLTitleEngine rgelt, out uint pceltFetched);
    }

    public interface SLEnumEncoder
    {
        void Reset();
        void Next(uint celt, out SLEncoder rgelt, out uint pceltFetched);
    }

    public interface SLEnumSplicer
    {
        void Reset();
        void Next(uint celt, out SLSplicer rgelt, out uint pceltFetched);
    }

    public interface SLEnumProgram
    {
        void Reset();
        void Next(uint celt, out SLProgram rgelt, out uint pceltFetched);
    }

    public interface SLEnumOutputProgram
    {
        void Reset();
        void Next(uint celt, out SLOutputProgram rgelt, out uint pceltFetched);
    }
}

namespace SLGraphServiceLib
{
    public interface SLInputDevice : ISLInputDevice { }

    public interface SLOutputDevice : ISLOutputDevice { }

    public interface SLLicence : ISLLicence { }

    public enum SLTypeLicence
    {
        TL_TitleEngine,
        TL_TitleEngineHD,
        TL_MPEG2,
        TL_AVC,
        TL_HEVC,
        TL_MPEG2_Intel_QS,
        TL_AVC_Intel_QS,
        TL_HEVC_Intel_QS,
        TL_AVC_BC,
        TL_HEVC_NVIDIA_CUDA,
        TL_Splicer,
        TL_AVC_NVIDIA_CUDA
    }
}
