/*
 * Declares a COM interface exposing a licence's name and LicenceType, plus the enum of licence
 * kinds.
 */
using System;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("852EE45A-037F-452c-A4AB-97E8C36D208E")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGLicence
    {
        string Name
        {
            get;
        }
        LicenceType Type
        {
            get;
        }
    }

    /// <summary>
    /// Values are explicit: Unknown is 3, sitting between AVC and TitleEngineHD, and the next
    /// unused number is 11.
    /// </summary>
    public enum LicenceType : int
    {
        TitleEngine = 0,
        MPEG2 = 1,
        AVC = 2,
        Unknown = 3,
        TitleEngineHD = 4,
        HEVC = 5,
        AVC_Intel_QS = 6,
        MPEG2_Intel_QS = 7,
        HEVC_Intel_QS = 8,
        HEVC_NVIDIA = 9,
        AVC_NVIDIA = 10,
    }
}
