/*
 * Declares an IUnknown-based COM interface that connects another object, passed as IUnknown, to a
 * target and reads the target's CTargetParams.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTitleHelperLib
{
    [ComImport()]
    [Guid("A551C773-8D88-408C-95D3-3BBB5764CD59")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLTitleTarget
    {
        void ConnectPearTarget([In] [MarshalAs(UnmanagedType.IUnknown)] object pIUnk);
        /// <summary>
        /// With the default HRESULT translation, the struct comes back through a hidden out
        /// parameter, and a failing HRESULT throws an exception.
        /// </summary>
        CTargetParams GetTargetParams();
    };
}
