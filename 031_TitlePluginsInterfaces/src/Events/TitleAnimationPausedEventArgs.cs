/*
 * Immutable event arguments that tell whether the animation is paused or unpaused, together with a
 * frame number.
 */
using System;

namespace TitlePluginsInterfaces.Events
{
    public class TitleAnimationPausedEventArgs : EventArgs
    {
        public bool Paused { get; private set; }

        public int FrameNumber { get; private set; }

        public TitleAnimationPausedEventArgs(bool bPaused, int frameNumber)
        {
            Paused = bPaused;

            FrameNumber = frameNumber;
        }
    }
}
