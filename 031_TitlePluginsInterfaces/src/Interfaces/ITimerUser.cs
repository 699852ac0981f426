/*
 * Receives a timer object passed as a COM IUnknown.
 */
using System.Runtime.InteropServices;

namespace TitlePluginsInterfaces.Interfaces
{
    public interface ITimerUser
    {
        void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj);
    }
}
