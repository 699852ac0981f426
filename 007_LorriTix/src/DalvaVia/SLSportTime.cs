/*
 * Declares several COM interfaces for reading a sport clock. They cover playing time and period,
 * time direction, attack time, resetting by a type mask, text info by type and an estimated play
 * time for a given input. Because PreserveSig is not set, a failing HRESULT is raised as an
 * exception, and every result comes back only through out parameters.
 */
using System.Runtime.InteropServices;

namespace DalvaVia {

  /// <summary>
  /// For an IUnknown-based ComImport interface, the order of the methods sets the vtable slots, so
  /// reordering or inserting methods breaks the calls.
  /// </summary>
  [ComImport]
  [Guid("CAFB4B41-0FFA-49D3-99F2-BE88F102C365")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLSportTime
  {
    void GetPlayTime(out uint pnPeriod, out double pfPlayTimeInSec, out int pbIsRunning);
    void GetAnyTime(out int pbPlaying, out double pfCurrentTimeInSec, out int pbIsRunning);
  }

  [ComImport]
  [Guid("E6A5E3C8-6D95-4B4E-8497-2CA0DFE95F1A")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLSportTimeDirection
  {
    void GetTimeDirection(out int pbPlayTimeForward);
  }

  [ComImport]
  [Guid("FFDBED46-1AED-4E83-B77A-479220DD1AC5")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLSportAttackTime
  {
    void GetAttackTimeInfo(out int pbIsRunning, out int pbIsShown, out int pbOwnTeam, out double pfAttackTime);
  }

  [ComImport]
  [Guid("E5C419CD-AD65-479D-AC9B-30BFDFAD72BC")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLSportTimeReset
  {
    void Reset([In] uint dwTypeMask);
  }

  [ComImport]
  [Guid("D1E87791-F6C1-4D84-A04B-CE60E288AD9F")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLSportTimeEx
  {
    /// <summary>
    /// The text is marshalled as a BSTR, which the interop layer turns into a managed string and
    /// frees.
    /// </summary>
    void GetInfo([In] int nInfoType, [MarshalAs(UnmanagedType.BStr)] out string pstrInfo);
  }

  [ComImport]
  [Guid("550A1971-9B5A-4788-A7A4-832E5D0C6BC0")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLSportTime2
  {
    void GetEstPlayTime([In] ulong st, out uint pnPeriod, out double pdTime);
  }

}
