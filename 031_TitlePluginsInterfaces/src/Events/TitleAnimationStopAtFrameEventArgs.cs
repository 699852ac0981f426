/*
 * Event arguments that carry a frame number for a stop-at-frame notification. Handlers can still
 * change the number.
 */
using System;

namespace TitlePluginsInterfaces.Events
{
    public class TitleAnimationStopAtFrameEventArgs : EventArgs
    {
        public int FrameNumber { get; set; }

        public TitleAnimationStopAtFrameEventArgs(int frameNumber)
        {
            FrameNumber = frameNumber;
        }
    }
}
