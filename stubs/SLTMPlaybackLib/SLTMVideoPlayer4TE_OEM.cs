// Stand-in for the video playback COM server (coclass SLTMVideoPlayer4TE_OEM), a device that can't be
// had here: six live video lines that can be enabled, and audio lines that can be assigned to them.
// Nothing is captured or played.
using System;

namespace SLTMPlaybackLib
{
    public enum SLTMVPVideoLineType
    {
        SLTMVPVideo_NoLive = 0,
        SLTMVPVideo_Live1 = 1,
        SLTMVPVideo_Live2 = 2,
        SLTMVPVideo_Live3 = 3,
        SLTMVPVideo_Live4 = 4,
        SLTMVPVideo_Live5 = 5,
        SLTMVPVideo_Live6 = 6
    }

    /// <summary>The audio of the live video lines; value N belongs to SLTMVPVideo_LiveN.</summary>
    public enum SLTMVPAudioVolumeType
    {
        SLTMVPAudio_LiveVideo1 = 1,
        SLTMVPAudio_LiveVideo2 = 2,
        SLTMVPAudio_LiveVideo3 = 3,
        SLTMVPAudio_LiveVideo4 = 4,
        SLTMVPAudio_LiveVideo5 = 5,
        SLTMVPAudio_LiveVideo6 = 6
    }

    public interface ISLTMLive4VideoPlayer
    {
        /// <summary>Nonzero when the live line is enabled.</summary>
        int get_EnableLive(SLTMVPVideoLineType type);
        void set_EnableLive(SLTMVPVideoLineType type, int enable);
        void ApplyEnables();
        void ConfigureLive(SLTMVPVideoLineType type, int hwndParent);
        /// <summary>The name of the input a live line takes its video from.</summary>
        string this[SLTMVPVideoLineType type] { get; }
    }

    public interface ISLTMAudio4VideoPlayer
    {
        int LineCount { get; }
        string this[int line] { get; }
        void AssignLine(SLTMVPAudioVolumeType type, int line);
    }

    public class SLTMVideoPlayer4TE_OEM : ISLTMLive4VideoPlayer, ISLTMAudio4VideoPlayer
    {
        private const int LiveLines = 6;
        private const int AudioLines = 2;

        private readonly bool[] _enabled = new bool[LiveLines + 1];
        private readonly int[] _audioLine = new int[LiveLines + 1];

        public int get_EnableLive(SLTMVPVideoLineType type)
        {
            return _enabled[Line(type)] ? 1 : 0;
        }

        public void set_EnableLive(SLTMVPVideoLineType type, int enable)
        {
            _enabled[Line(type)] = enable != 0;
        }

        /// <summary>The stand-in's lines take each enable as it is set.</summary>
        public void ApplyEnables()
        {
        }

        /// <summary>The stand-in's inputs have nothing to configure.</summary>
        public void ConfigureLive(SLTMVPVideoLineType type, int hwndParent)
        {
            Line(type);
        }

        public string this[SLTMVPVideoLineType type]
        {
            get { return "Live input " + Line(type); }
        }

        public int LineCount
        {
            get { return AudioLines; }
        }

        public string this[int line]
        {
            get
            {
                if (line < 0 || line >= AudioLines)
                    throw new ArgumentOutOfRangeException(nameof(line));
                return "Audio line " + (line + 1);
            }
        }

        public void AssignLine(SLTMVPAudioVolumeType type, int line)
        {
            if (type < SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo1 || type > SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo6)
                throw new ArgumentOutOfRangeException(nameof(type));
            if (line < 0 || line >= AudioLines)
                throw new ArgumentOutOfRangeException(nameof(line));
            _audioLine[(int)type] = line;
        }

        private static int Line(SLTMVPVideoLineType type)
        {
            if (type < SLTMVPVideoLineType.SLTMVPVideo_Live1 || type > SLTMVPVideoLineType.SLTMVPVideo_Live6)
                throw new ArgumentOutOfRangeException(nameof(type));
            return (int)type;
        }
    }
}
