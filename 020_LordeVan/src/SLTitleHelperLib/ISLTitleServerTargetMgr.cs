/*
 * Declares an IUnknown-based COM interface for counting targets and fetching one by index as a raw
 * IUnknown object.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTitleHelperLib
{ 
    [ComImport()]
    [Guid("F1C90825-5CF3-41D4-A9F4-0B15A299319D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLTitleServerTargetMgr
    {
        /// <summary>
        /// Methods bind to vtable slots in declared order after IUnknown, so reordering them would
        /// call the wrong native function.
        /// </summary>
        void get_TargetsCount(out int pVal);
        void get_TargetByIndex([In] int TargetNumber, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
    }
}
