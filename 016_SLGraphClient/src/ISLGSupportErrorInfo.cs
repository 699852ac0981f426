/*
 * One-method COM interface that returns an error code, a description and details through out
 * parameters, alongside an int result.
 */
using System;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [Guid("450F6A29-5E0A-4903-AC01-336F67D9BADB")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGSupportErrorInfo
    {
        int GetLastErrorInfo(out int code, out string description, out string details);
    }
}
