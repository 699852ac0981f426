/*
 * Event arguments for a FIFO stop: a reset flag and a count of remaining frames, both settable
 * after construction.
 */
using System;

namespace TitlePluginsInterfaces.Events
{
    public class TitleAnimationFIFOStopEventArgs : EventArgs
    {
        public bool Reset { get; set; }

        public int RestFrames { get; set; }

        public TitleAnimationFIFOStopEventArgs(bool reset, int rest_frames)
        {
            Reset = reset;
            RestFrames = rest_frames;
        }
    }
}
