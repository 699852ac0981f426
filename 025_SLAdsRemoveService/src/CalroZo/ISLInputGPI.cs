using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CalroZo
{
  /// <summary>
  /// Maps the COM interface by its GUID; method order must match its vtable.
  /// </summary>
  [ComImport()]
  [Guid("B6449BA0-617B-4249-873B-978B5678DEFE")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLInputGPI
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp);
  }
}
