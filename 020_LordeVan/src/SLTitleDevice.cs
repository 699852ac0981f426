using System;

using SLTMTitleRunTime;

namespace LordeVan
{
    /// <summary>
    /// One kind of video device and its boards. Board indices as the user sees them count only the
    /// valid boards; ValidIndex2RealIndex maps them to the device's own numbering.
    /// </summary>
    class SLTitleDevice
    {
        private readonly TitleServerTargetMgr _targetMgr;

        public SLTitleDevice(VideoDeviceType type)
        {
            Type = type;
            try
            {
                _targetMgr = new TitleServerTargetMgr(type.ToString());
            }
            catch (Exception)
            {
                _targetMgr = null;
            }
        }

        public VideoDeviceType Type { get; private set; }

        public bool IsPresent
        {
            get { return _targetMgr != null && _targetMgr.BoardCount > 0; }
        }

        public int BoardCount
        {
            get { return _targetMgr == null ? 0 : _targetMgr.BoardCount; }
        }

        public bool IsValidIndex(int realIndex)
        {
            return realIndex >= 0 && realIndex < BoardCount;
        }

        /// <summary>
        /// Every board of the device is valid, so the n-th valid board is board n; -1 when there
        /// is none.
        /// </summary>
        public int ValidIndex2RealIndex(int validIndex)
        {
            return validIndex >= 0 && validIndex < BoardCount ? validIndex : -1;
        }

        public ISLTitleServerTargetMgr TargetMgr
        {
            get { return _targetMgr; }
        }

        public int FrameWidth
        {
            get { return _targetMgr.FrameWidth; }
        }

        public int FrameHeight
        {
            get { return _targetMgr.FrameHeight; }
        }

        public double FrameRate
        {
            get { return _targetMgr.FrameRate; }
        }
    }
}
