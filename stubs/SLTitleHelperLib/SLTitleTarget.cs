// Stand-in for the title engine (a renderer that can't be had here): the title target with its surface
// of layered regions and its shot clock, and the resource holder regions are made with. Nothing is
// drawn: each region keeps the frames it is given, as many as its FIFO holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SLTitleHelperLib
{
    /// <summary>Stands in for the coclass the titler creates by CLSID D24014E7-AF25-4D11-8EFC-45F63B24B267.</summary>
    public class SLResourceHolder
    {
    }

    public class SLTitleTarget : ISLTitleSurface, ISLTitleTargetTimes
    {
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly List<TitleRegion> _regions = new List<TitleRegion>();

        /// <summary>A 720x576 target at 25 frames a second, interlaced, upper field first.</summary>
        public SLTitleTarget()
        {
            Params = new CTargetParams { m_DX = 720, m_DY = 576, m_FrameRate = 25, m_LowerFieldTimerShift = 20, m_UpperFirst = 1 };
        }

        public CTargetParams Params { get; set; }

        public IList<TitleRegion> Regions
        {
            get { lock (_regions) return _regions.ToArray(); }
        }

        /// <summary>The target's shot counter, running at its frame rate from its creation.</summary>
        public int GlobalShot
        {
            get { return (int)(_clock.Elapsed.TotalSeconds * Params.m_FrameRate); }
        }

        public CTargetParams GetTargetParams()
        {
            return Params;
        }

        public ISLTitleRegion CreateTitleRectRegion(object resourceHolder, int minSize, int maxSize)
        {
            if (!(resourceHolder is SLResourceHolder))
                throw new ArgumentException("A region needs the engine's resource holder.", nameof(resourceHolder));
            TitleRegion region = new TitleRegion(this, maxSize);
            lock (_regions)
                _regions.Add(region);
            return region;
        }

        public void GetTargetTimes(out uint globalShot, out uint shotDurationMs)
        {
            globalShot = (uint)GlobalShot;
            shotDurationMs = (uint)(1000 / Params.m_FrameRate);
        }
    }

    public class TitleRegion : ISLTitleRegion
    {
        readonly SLTitleTarget _target;
        readonly int _capacity;
        readonly List<KeyValuePair<CTitleShotInfo, byte[]>> _frames = new List<KeyValuePair<CTitleShotInfo, byte[]>>();
        CRegionInfo _info;
        IntPtr _buffer;
        uint _bufferSize;

        internal TitleRegion(SLTitleTarget target, int capacity)
        {
            _target = target;
            _capacity = capacity;
        }

        ~TitleRegion()
        {
            if (_buffer != IntPtr.Zero)
                Marshal.FreeHGlobal(_buffer);
        }

        /// <summary>The frames kept, oldest first: no more than the region's FIFO size in bytes.</summary>
        public IList<KeyValuePair<CTitleShotInfo, byte[]>> Frames
        {
            get { lock (_frames) return _frames.ToArray(); }
        }

        public bool Active { get; private set; }

        public bool Playing { get; private set; }

        /// <summary>The global shot from which the last SetActive holds.</summary>
        public int ActiveFromShot { get; private set; }

        public void GetParameters(out CRegionInfo info)
        {
            info = _info;
            info.GlobalShot = _target.GlobalShot;
        }

        public void SetParameters(CSLTitleRegionPlacementFlds flags, out CSLTitleRegionPlacementFlds setFlags, ref CRegionInfo info)
        {
            if ((flags & CSLTitleRegionPlacementFlds.SLTRG_X0) != 0)
            {
                _info.x0 = info.x0;
                _info.x1 = info.x1;
            }
            if ((flags & CSLTitleRegionPlacementFlds.SLTRG_Y0) != 0)
            {
                _info.y0 = info.y0;
                _info.y1 = info.y1;
            }
            if ((flags & (CSLTitleRegionPlacementFlds.SLTRG_Z | CSLTitleRegionPlacementFlds.SLTRG_ZOrder)) != 0)
                _info.z = info.z;
            if ((flags & CSLTitleRegionPlacementFlds.SLTRG_Alfa) != 0)
                _info.alfa = info.alfa;
            if ((flags & CSLTitleRegionPlacementFlds.SLTRG_ToAlfa) != 0)
            {
                _info.FromAlfaShot = info.FromAlfaShot;
                _info.ToAlfaShot = info.ToAlfaShot;
                _info.ToAlfa = info.ToAlfa;
            }
            _info.ShowLastHalfShot = info.ShowLastHalfShot;
            setFlags = flags;
        }

        public void SetActive(int active, int play, int globalShot)
        {
            Active = active != 0;
            Playing = play != 0;
            ActiveFromShot = globalShot;
        }

        public void GetShotBuff(uint minSize, uint maxSize, IntPtr ppBuffer, out uint size, int timeoutMs)
        {
            if (maxSize > _capacity)
                throw new ArgumentOutOfRangeException(nameof(maxSize), "A shot is larger than the region's FIFO.");
            if (_buffer == IntPtr.Zero || _bufferSize != maxSize)
            {
                if (_buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(_buffer);
                _buffer = Marshal.AllocHGlobal((int)maxSize);
                _bufferSize = maxSize;
            }
            Marshal.WriteIntPtr(ppBuffer, _buffer);
            size = maxSize;
        }

        public void ConfirmShotSize(uint offset, uint size, ref CTitleShotInfo info)
        {
            byte[] frame = new byte[size];
            Marshal.Copy(_buffer + (int)offset, frame, 0, (int)size);
            lock (_frames)
            {
                _frames.Add(new KeyValuePair<CTitleShotInfo, byte[]>(info, frame));
                long kept = 0;
                foreach (var f in _frames)
                    kept += f.Value.Length;
                while (kept > _capacity)
                {
                    kept -= _frames[0].Value.Length;
                    _frames.RemoveAt(0);
                }
            }
            _info.CurrShot++;
        }
    }
}
