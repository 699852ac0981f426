/*
 * Holds one animation slot's mutable state for the title window: storyboard type, resolved
 * Storyboard, current frame and handoff behavior.
 */
using System.Windows.Media.Animation;

namespace TalroVio
{
    internal class StoryboardState{
        public SOLVOVEXWindow.TitleWindowStoryboardTypes SbType { get; set; }
        public Storyboard Sb { get; set; }
        public int CurrFrame { get; set; }
        public int DurationInFrames { get; set; }
        public HandoffBehavior Behavior { get; set; }
        public object Tag { get; set; }
    }
}
