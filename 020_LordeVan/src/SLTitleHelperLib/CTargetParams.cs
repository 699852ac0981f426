/*
 * Mirrors a native structure of target video parameters: frame size, frame rate, the two field
 * timer shifts and a field-order flag.
 */
using System.Runtime.InteropServices;

namespace SLTitleHelperLib
{
    /// <summary>
    /// Sequential layout with 8-byte packing fixes each field's offset: m_DX 0, m_DY 4, m_FrameRate
    /// 8, the shifts 16 and 24, m_UpperFirst 32, size padded to 40.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CTargetParams
    {
        public int m_DX;
        public int m_DY;
        public double m_FrameRate;
        public double m_UpperFieldTimerShift;
        public double m_LowerFieldTimerShift;
        public int m_UpperFirst;
    }
}
