/*
 * Pushes rendered BGRA frames into a title region created on an SL title target. Initialize stores
 * the target, and Start creates the region and places it full-frame above every other region of
 * this class. PlayFrame copies frames into the region's shot buffers, Pause and Unpause move its
 * activation point, and Stop fades its alpha to zero. Close waits for that fade, frees the
 * region's Z layer and releases it. _frame4close holds the state: -1 before Start and after Close,
 * 0 while showing, and above 0 the global shot at which a started fade deactivates the region.
 */
using SLTitleHelperLib;
using SLTOOLKITLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using TitlePluginsInterfaces.Interfaces;

namespace SLSportTitler.Players
{
    class SLRegionPlayer : IPlayer
    {
        readonly SLResourceHolder _resourceHolder = new SLResourceHolder();

        SLTitleTarget _titleTarget;
        ISLTitleRegion _titleRegion;

        CTargetParams _targetParams;
        bool _progressive;
        bool _upperFieldFirst;

        /// <summary>
        /// Milliseconds: the timeout for each shot-buffer request and the pause after a failed one.
        /// </summary>
        static readonly int s_slRegionWaitTimeout = 20;
        /// <summary>
        /// Z given to a region when no other region of this class holds a layer.
        /// </summary>
        static readonly int s_regionMinZ = 156;
        static readonly int s_regionAlpha = 255;
        /// <summary>
        /// The region is sized to hold this many full frames.
        /// </summary>
        static readonly uint s_titleRegionFifoFramesCount = 5;
        static readonly uint _bytesPerPixel = 4;

        int _fadeTimeout = s_fadeTimeoutDefault;
        static readonly int s_fadeTimeoutDefault = 10;

        /// <summary>
        /// Number given to the next confirmed shot; 0 means no shot has been confirmed since Start,
        /// which makes the next frame take a base point.
        /// </summary>
        int _titleRegionFrame;

        /// <summary>
        /// Global and region shot numbers taken together by RememberBasePoint; Pause uses their
        /// offset to find the matching global shot.
        /// </summary>
        int _baseGlobalRegionFrame;
        int _baseRegionFrame;

        int _frame4close = -1;

        /// <summary>
        /// Z values of regions started and not yet closed, across all instances; every access locks
        /// the list itself.
        /// </summary>
        static List<int> s_usedZlayer = new List<int>();

        public void Initialize(SLTitleTarget titleTarget, int fadeTimeout)
        {
            _titleTarget = titleTarget;
            _fadeTimeout = fadeTimeout;
        }

        /// <summary>
        /// Derives the scan mode from the target's field timer shifts and creates the region. Both
        /// shifts under 0.001 means progressive; otherwise the upper field comes first exactly when
        /// the upper shift is under 0.001. Size example for 1920x1080: 1920*1080*5*4 = 41,472,000
        /// bytes.
        /// </summary>
        void InitializeRegion()
        {
            _frame4close = -1;
            if (_titleTarget == null)
            {
                throw new InvalidOperationException("Title target not set");
            }

            _targetParams = _titleTarget.GetTargetParams();
            if (_targetParams.m_LowerFieldTimerShift < 0.001 && _targetParams.m_UpperFieldTimerShift < 0.001)
            {
                _progressive = true;
            }
            else
            {
                _progressive = false;
                _upperFieldFirst = _targetParams.m_UpperFieldTimerShift < 0.001;
            }

            // A target that is not an ISLTitleSurface gives a null region here and ends in the
            // exception below.
            ISLTitleSurface titleSurface = _titleTarget as ISLTitleSurface;
            int rectRegionSize = _targetParams.m_DX * _targetParams.m_DY * (int)s_titleRegionFifoFramesCount * (int)_bytesPerPixel;
            _titleRegion = titleSurface?.CreateTitleRectRegion(_resourceHolder, rectRegionSize, rectRegionSize);
            if (_titleRegion == null)
            {
                throw new InvalidOperationException("Unable to create title region");
            }
        }

        void RememberBasePoint()
        {
            // Also sets _titleRegionFrame to the region's current shot, so later shot numbers
            // continue from the region's own count.
            CRegionInfo regionInfo;
            _titleRegion.GetParameters(out regionInfo);
            _baseRegionFrame = regionInfo.CurrShot;
            _titleRegionFrame = regionInfo.CurrShot;
            _baseGlobalRegionFrame = regionInfo.GlobalShot;
        }

        void StartRegion(ISLTitleRegion titleRegion, SLTitleTarget titleTarget)
        {
            if (titleRegion != null && titleTarget != null)
            {
                // Only position, Z and alpha are applied; the rectangle covers the whole target
                // from (0,0) to (m_DX, m_DY).
                CSLTitleRegionPlacementFlds regionPlacementFlags = CSLTitleRegionPlacementFlds.SLTRG_X0 |
                    CSLTitleRegionPlacementFlds.SLTRG_Y0 | CSLTitleRegionPlacementFlds.SLTRG_Z |
                    CSLTitleRegionPlacementFlds.SLTRG_Alfa;
                CSLTitleRegionPlacementFlds retRegionPlacementFlags = CSLTitleRegionPlacementFlds.SLTRG_All;

                CTargetParams targetParams = titleTarget.GetTargetParams();
                CRegionInfo ri = default(CRegionInfo);
                ri.x0 = 0;
                ri.y0 = 0;
                ri.x1 = ri.x0 + targetParams.m_DX;
                ri.y1 = ri.y0 + targetParams.m_DY;

                ri.z = s_regionMinZ;
                ri.alfa = s_regionAlpha;

                ri.ShowLastHalfShot = 1;
                ri.CurrShot = 0;

                // The new region goes one layer above the highest Z in use, so with 156 and 157
                // taken it gets 158; with none taken it keeps 156.
                lock (s_usedZlayer)
                {
                    if (s_usedZlayer.Count() > 0)
                    {
                        ri.z = s_usedZlayer.Max() + 1;
                    }
                }

                try
                {
                    titleRegion.SetParameters(regionPlacementFlags, out retRegionPlacementFlags, ref ri);
                    // The Z is recorded only after SetParameters succeeds, and CloseRegion removes
                    // it again.
                    lock (s_usedZlayer)
                    {
                        s_usedZlayer.Add(ri.z);
                    }

                    Thread.Sleep(50);  // for id3dshot to update us handle

                    titleRegion.SetActive(1, 1, 0);
                    // 0 marks the region as showing, which PlayFrame, Pause, Unpause and Stop
                    // check.
                    _frame4close = 0;
                }
                catch
                {
                    // Any failure in placement or activation is logged and rethrown as
                    // InvalidOperationException carrying the Z.
                    Trace.WriteLine(string.Format("Unable activate title region with Z={0}", ri.z));
                    throw new InvalidOperationException(string.Format("Unable activate title region with Z={0}", ri.z));
                }
            }
        }

        void StopRegion(ISLTitleRegion titleRegion, SLTitleTarget titleTarget)
        {
            if (titleRegion != null && titleTarget != null)
            {
                CRegionInfo ri;
                titleRegion.GetParameters(out ri);
                // Alpha ramps to 0 over _fadeTimeout shots from the current one, and the region
                // deactivates one shot after that. Example: GlobalShot 1000 and fade 10 give
                // deactivation and _frame4close at 1011. Frames are still accepted while fading,
                // and Stop does nothing more because _frame4close is no longer 0.
                ri.FromAlfaShot = ri.CurrShot;
                ri.ToAlfaShot = ri.CurrShot + _fadeTimeout;
                ri.ToAlfa = 0;
                CSLTitleRegionPlacementFlds regionPlacementFlags_2 = CSLTitleRegionPlacementFlds.SLTRG_ToAlfa;
                CSLTitleRegionPlacementFlds retRegionPlacementFlags = CSLTitleRegionPlacementFlds.SLTRG_All;
                titleRegion.SetParameters(regionPlacementFlags_2, out retRegionPlacementFlags, ref ri);

                titleRegion.SetActive(0, 0, ri.GlobalShot + _fadeTimeout + 1);
                _frame4close = ri.GlobalShot + _fadeTimeout + 1;
            }
        }

        void CloseRegion(ISLTitleRegion titleRegion)
        {
            if (titleRegion != null)
            {
                CRegionInfo ri;
                titleRegion.GetParameters(out ri);
                // When a fade is pending and has not finished, this polls every 50 ms up to 10
                // times (about half a second) until alpha reaches 0 or the global shot passes the
                // deactivation point, and it goes on either way.
                if (_frame4close > 0 && ri.GlobalShot < _frame4close)
                {
                    for (int iTry = 0; iTry < 10; ++iTry)
                    {
                        Thread.Sleep(50);

                        titleRegion.GetParameters(out ri);
                        if (ri.alfa == 0 || ri.GlobalShot >= _frame4close)
                        {
                            break;
                        }
                    }
                }

                CSLTitleRegionPlacementFlds regionPlacementFlags_2 = CSLTitleRegionPlacementFlds.SLTRG_ZOrder;
                CSLTitleRegionPlacementFlds retRegionPlacementFlags = regionPlacementFlags_2;
                // Z is set to 0 through SLTRG_ZOrder, and the old value is removed from the shared
                // list, so it no longer counts toward the maximum for new regions.
                int zorder = ri.z;
                ri.z = 0;
                titleRegion.SetParameters(CSLTitleRegionPlacementFlds.SLTRG_ZOrder, out retRegionPlacementFlags, ref ri);
                lock (s_usedZlayer)
                {
                    s_usedZlayer.Remove(zorder);
                }
                _frame4close = -1;
            }
        }

        /// <summary>
        /// Waits for a shot buffer of exactly m_DX*m_DY*4 bytes, copies the frame into it and
        /// confirms it as the next shot; returns false only when cancelled while waiting.
        /// </summary>
        unsafe bool AddProgressiveFrame(uint width, uint height, uint bpp, byte[] pReadyBuffer, CancellationToken ct)
        {
            uint ret;

            uint bufferSize = (uint)(_targetParams.m_DX * _targetParams.m_DY) * _bytesPerPixel;
            IntPtr moveBuff = new IntPtr();
            // Each request waits up to 20 ms, and a thrown exception counts as no buffer after an
            // equal pause; the loop ends only on a full-size non-null buffer or on cancellation.
            do
            {
                try
                {
                    _titleRegion.GetShotBuff(bufferSize, bufferSize, new IntPtr(&moveBuff), out ret, s_slRegionWaitTimeout);
                }
                catch (Exception)
                {
                    Thread.Sleep(s_slRegionWaitTimeout);
                    ret = 0;
                }

                if (ct.IsCancellationRequested)
                {
                    return false;
                }
            }
            while (bufferSize != ret || moveBuff == IntPtr.Zero);

            CTitleShotInfo shotInfo;
            fixed (byte* ptrSrc = pReadyBuffer)
            {
                // The copy is clipped to the smaller of source and target. Example: a 1280x720
                // source with bpp 4 on a 1920x1080 target has source stride 5120 and destination
                // stride 7680, and copies 720 rows of 5120 bytes. Row width in bytes uses 4 bytes
                // per pixel whatever bpp is.
                uint dstStride = (uint)_targetParams.m_DX * _bytesPerPixel;
                uint srcStride = width * bpp;
                int widthToCopy = (width < _targetParams.m_DX) ? (int)width : _targetParams.m_DX;
                uint heightToCopy = (uint)((height < _targetParams.m_DY) ? (int)height : _targetParams.m_DY);
                int widthBytesToCopy = widthToCopy * (int)_bytesPerPixel;

                byte* pDst = (byte*)moveBuff.ToPointer();
                MathHelper.CopyPart(widthBytesToCopy, (int)heightToCopy, pDst, (int)dstStride, ptrSrc, (int)srcStride);
            }

            // After Start, the first frame takes a base point, which also replaces 0 with the
            // region's current shot number.
            if (_titleRegionFrame == 0)
            {
                RememberBasePoint();
            }

            shotInfo.DataType = CTitleShotDataType.TitleShotDataType_BGRA;
            shotInfo.ShotNumber = _titleRegionFrame++;
            shotInfo.dx = _targetParams.m_DX;
            shotInfo.dy = _targetParams.m_DY;
            // Commits the filled buffer as one BGRA shot of the full target size.
            _titleRegion.ConfirmShotSize(0, bufferSize, ref shotInfo);

            return true;
        }

        /// <summary>
        /// Uses the same buffer wait and clipping as the progressive path, but writes two field
        /// images into one shot; cancellation returns without confirming anything.
        /// </summary>
        unsafe void AddInterlacedFrame(uint width, uint height, uint bpp, byte[] pReadyBufferUp, byte[] pReadyBufferDown, CancellationToken ct)
        {
            uint ret;

            uint bufferSize = (uint)(_targetParams.m_DX * _targetParams.m_DY) * _bytesPerPixel;
            IntPtr moveBuff = new IntPtr();
            do
            {
                try
                {
                    _titleRegion.GetShotBuff(bufferSize, bufferSize, new IntPtr(&moveBuff), out ret, s_slRegionWaitTimeout);
                }
                catch (Exception)
                {
                    Thread.Sleep(s_slRegionWaitTimeout);
                    ret = 0;
                }

                if (ct.IsCancellationRequested)
                {
                    return;
                }
            }
            while (bufferSize != ret || moveBuff == IntPtr.Zero);

            CTitleShotInfo shotInfo;
            fixed (byte* ptrSrcUp = pReadyBufferUp, ptrSrcDn = pReadyBufferDown)
            {
                uint dstStride = (uint)_targetParams.m_DX * _bytesPerPixel;
                uint srcStride = width * bpp;
                int widthToCopy = (width < _targetParams.m_DX) ? (int)width : _targetParams.m_DX;
                uint heightToCopy = (uint)((height < _targetParams.m_DY) ? (int)height : _targetParams.m_DY);
                int widthBytesToCopy = widthToCopy * (int)_bytesPerPixel;

                byte* pDst = (byte*)moveBuff.ToPointer();

                // Filter121 runs once per field into the same destination, with true for the field
                // passed first and false for the second.
                MathHelper.Filter121(widthBytesToCopy, (int)heightToCopy, pDst, (int)dstStride, ptrSrcUp, (int)srcStride, true);
                MathHelper.Filter121(widthBytesToCopy, (int)heightToCopy, pDst, (int)dstStride, ptrSrcDn, (int)srcStride, false);
            }

            if (_titleRegionFrame == 0)
            {
                RememberBasePoint();
            }

            shotInfo.DataType = CTitleShotDataType.TitleShotDataType_BGRA;
            shotInfo.ShotNumber = _titleRegionFrame++;
            shotInfo.dx = _targetParams.m_DX;
            shotInfo.dy = _targetParams.m_DY;
            _titleRegion.ConfirmShotSize(0, bufferSize, ref shotInfo);
        }

        public void PlayFrame(uint width, uint height, uint bpp, byte[] pReadyBuffer1, byte[] pReadyBuffer2, CancellationToken ct)
        {
            // Frames are taken while showing (0) or fading (above 0), and dropped before Start and
            // after Close.
            if (_frame4close >= 0)
            {
                if (_progressive)
                {
                    // Each of the two buffers becomes its own shot, and the second is skipped if
                    // cancellation stopped the first.
                    if (AddProgressiveFrame(width, height, bpp, pReadyBuffer1, ct))
                    {
                        AddProgressiveFrame(width, height, bpp, pReadyBuffer2, ct);
                    }
                }
                else
                {
                    // The buffers are swapped so that the field the target shows first is passed
                    // as the first field.
                    if (_upperFieldFirst)
                    {
                        AddInterlacedFrame(width, height, bpp, pReadyBuffer1, pReadyBuffer2, ct);
                    }
                    else
                    {
                        AddInterlacedFrame(width, height, bpp, pReadyBuffer2, pReadyBuffer1, ct);
                    }
                }
            }
        }

        public void Start()
        {
            // A new region is created on every call, and resetting _titleRegionFrame to 0 makes
            // the first played frame take a fresh base point.
            InitializeRegion();

            _titleRegionFrame = 0;
            _baseGlobalRegionFrame = 0;
            StartRegion(_titleRegion, _titleTarget);
        }

        public void Pause()
        {
            if (_titleRegion == null || _frame4close < 0)
            {
                return;
            }

            // Passes the global shot that lines up with the next shot number: the base global shot
            // plus the shots confirmed since the base. Example: base global 500, base region 20
            // and next shot 45 give 525.
            _titleRegion.SetActive(1, 0, _baseGlobalRegionFrame + (_titleRegionFrame - _baseRegionFrame));
        }

        public void Unpause()
        {
            if (_titleRegion == null || _frame4close < 0)
            {
                return;
            }

            // Resumes only when the target implements ISLTitleTargetTimes, and its times are read
            // and discarded. A new base point keeps the paused time out of later Pause offsets,
            // and the region reactivates at the current global shot.
            if (_titleTarget is ISLTitleTargetTimes titleTargetTimes)
            {
                titleTargetTimes.GetTargetTimes(out uint _, out uint _);
                RememberBasePoint();
                _titleRegion.SetActive(1, 1, _baseGlobalRegionFrame);
            }
        }

        public void Stop()
        {
            // The fade starts only from the showing state, so repeated calls do not restart it.
            if (_frame4close == 0)
            {
                StopRegion(_titleRegion, _titleTarget);
            }
        }

        public void Close()
        {
            // CloseRegion may block for about half a second while it waits for the fade; the
            // region reference is then released and cleared.
            CloseRegion(_titleRegion);
            if (Marshal.IsComObject(_titleRegion))
            {
                Marshal.ReleaseComObject(_titleRegion);
            }

            _titleRegion = null;
        }
    }
}
