/*
 * Event arguments for an animation error. They carry an arbitrary tag object set at construction.
 */
using System;

namespace TitlePluginsInterfaces.Events
{
    public class TitleAnimationErrorEventArgs : EventArgs
    {
        public object Tag { get; private set; }

        public TitleAnimationErrorEventArgs(object tag)
        {
            Tag = tag;
        }
    }
}
