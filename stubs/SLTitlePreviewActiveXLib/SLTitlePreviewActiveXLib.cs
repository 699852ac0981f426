// Stand-in for the interop of the title-preview ActiveX control (Interop.SLTitlePreviewActiveXLib,
// the tlbimp output that no part holds): its interface and enums as 001 and 020 call them.
using System.Runtime.InteropServices;

namespace SLTitlePreviewActiveXLib
{
    public enum AXFieldOrder
    {
        AXFieldOrder_None = 0,
    }

    public enum AXState
    {
        AXState_NoRender = 0,
        AXState_RenderOn = 1,
    }

    [ComImport, Guid("5F0B5E27-6F3B-4C8E-9A0D-3C1A2B4D5E61"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLTitlePreviewAX
    {
        void InitTarget(int lWidth, int lHeight, double dFps, AXFieldOrder lFieldOrder);
        void UninitTarget();
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetTitleEngine();
        void SetBkColor(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2);
        void SetState(AXState eState);
        AXState GetState();
        void SetRenderRate(ushort usRenderRate);
    }
}
