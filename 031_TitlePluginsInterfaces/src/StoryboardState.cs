/*
 * Tracks a storyboard's kind, its Storyboard object, the current frame, its length in frames, the
 * handoff behaviour and a tag. No setter checks its value, so keeping CurrFrame within
 * DurationInFrames is left to callers.
 */
using System.Windows.Media.Animation;

namespace TitlePluginsInterfaces
{
    public class StoryboardState<T>
    {
        private T _sbType;
        private Storyboard _sb;
        private int _currFrame;
        private int _durationInFrames;
        private HandoffBehavior _behavior;
        private object _tag;
        
        public T SbType
        {
            get { return _sbType; }
            set { _sbType = value; }
        }

        public Storyboard Sb
        {
            get { return _sb; }
            set { _sb = value; }
        }

        public int CurrFrame
        {
            get { return _currFrame; }
            set { _currFrame = value; }
        }

        public int DurationInFrames
        {
            get { return _durationInFrames; }
            set { _durationInFrames = value; }
        }

        public HandoffBehavior Behavior
        {
            get { return _behavior; }
            set { _behavior = value; }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Matches on kind and on tag; object.Equals treats two null tags as equal and otherwise
        /// uses the tag's own Equals.
        /// </summary>
        public bool EqualsTo(T sbType, object tag)
        {
            return SbType.Equals(sbType) && object.Equals(Tag, tag);
        }
    }
}
