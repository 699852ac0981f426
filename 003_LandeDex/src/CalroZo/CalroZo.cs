/*
 * Declares an enum of GPI type kinds and a COM interface, bound by its GUID and derived from
 * IUnknown, whose single method returns two counts and a current state through out parameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CalroZo
{
  public enum CGPITypes
  {
    GPIT_OutputBool, // Boolean dout
    GPIT_InputBool,   // Boolean din
    GPIT_OutputHandle,
    GPIT_InputHandle,
    GPIT_Sensor,
    GPIT_SynchroByOr,
    GPIT_SynchroByAnd,
    GPIT_SynchroByExcl,
    GPIT_InputWheel,
    GPIT_OutputText,
    GPIT_OutputCommand,
    GPIT_InputCommand,
    GPIT_AutoDetect,
    /// <summary>
    /// Last member, so its value (13) equals the number of type kinds above it.
    /// </summary>
    GPIT_TotalTypes
  }

  [ComImport()]
  [Guid("B6449BA0-617B-4249-873B-978B5678DEFE")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLInputGPI
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp);
  }
}
