// Stand-in for the title engine's region types (SL title toolkit type library): the structures, flags
// and interfaces of a target's layered regions, as the titler (030) calls them.
using System;

namespace SLTitleHelperLib
{
    /// <summary>Placement and timing of a region. Shots count frames of the target.</summary>
    public struct CRegionInfo
    {
        public int x0;
        public int y0;
        public int x1;
        public int y1;
        public int z;
        public int alfa;
        public int ShowLastHalfShot;
        public int CurrShot;
        public int GlobalShot;
        public int FromAlfaShot;
        public int ToAlfaShot;
        public int ToAlfa;
    }

    /// <summary>A shot handed to a region: its format, number and size.</summary>
    public struct CTitleShotInfo
    {
        public CTitleShotDataType DataType;
        public int ShotNumber;
        public int dx;
        public int dy;
    }

    /// <summary>Which CRegionInfo fields SetParameters applies.</summary>
    [Flags]
    public enum CSLTitleRegionPlacementFlds
    {
        SLTRG_X0 = 1,
        SLTRG_Y0 = 2,
        SLTRG_Z = 4,
        SLTRG_Alfa = 8,
        SLTRG_ToAlfa = 16,
        SLTRG_ZOrder = 32,
        SLTRG_All = SLTRG_X0 | SLTRG_Y0 | SLTRG_Z | SLTRG_Alfa | SLTRG_ToAlfa | SLTRG_ZOrder
    }

    public interface ISLTitleRegion
    {
        void GetParameters(out CRegionInfo info);

        void SetParameters(CSLTitleRegionPlacementFlds flags, out CSLTitleRegionPlacementFlds setFlags, ref CRegionInfo info);

        /// <summary>Shows (active) and plays the region from the given global shot on.</summary>
        void SetActive(int active, int play, int globalShot);

        /// <summary>Writes the address of a free shot buffer of minSize..maxSize bytes to *ppBuffer.</summary>
        void GetShotBuff(uint minSize, uint maxSize, IntPtr ppBuffer, out uint size, int timeoutMs);

        /// <summary>Queues the shot written into the buffer GetShotBuff gave.</summary>
        void ConfirmShotSize(uint offset, uint size, ref CTitleShotInfo info);
    }

    public interface ISLTitleSurface
    {
        ISLTitleRegion CreateTitleRectRegion(object resourceHolder, int minSize, int maxSize);
    }

    public interface ISLTitleTargetTimes
    {
        void GetTargetTimes(out uint globalShot, out uint shotDurationMs);
    }
}
