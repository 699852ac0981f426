// Stand-in for a video device's board target manager (the broadcast output of the title server).
// The boards are a device that can't be had here: each device type offers one board with a
// 1920x1080, 25 fps output whose target is null (nothing is drawn on air).
namespace SLTMTitleRunTime
{
    public class TitleServerTargetMgr : ISLTitleServerTargetMgr
    {
        public TitleServerTargetMgr(string deviceName)
        {
            DeviceName = deviceName;
        }

        public string DeviceName { get; private set; }
        public int BoardCount { get { return 1; } }
        public int FrameWidth { get { return 1920; } }
        public int FrameHeight { get { return 1080; } }
        public double FrameRate { get { return 25; } }

        public object this[int board]
        {
            get
            {
                if (board < 0 || board >= BoardCount)
                    throw new System.ArgumentOutOfRangeException("board");
                return null;
            }
        }
    }
}
