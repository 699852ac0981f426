/*
 * Adds a typed storyboard kind and an optional tag to the named base description. EqualsTo matches
 * when the kinds are equal and the tags are both null or equal.
 */
using System;
using System.Windows.Media.Animation;

namespace TitlePluginsInterfaces
{
    public class StoryboardDesc<T> : StoryboardDescBase
    {
        public T SbType { get; private set; }
        public object Tag { get; private set; }
        
        public StoryboardDesc(string name, T sbType, bool bCritical, object tag = null) 
            : base(name, bCritical)
        {
            SbType = sbType;
            Tag = tag;            
        }

        public bool EqualsTo(T sbType, object tag)
        {
            return SbType.Equals(sbType) && object.Equals(Tag, tag);
        }
    }
}
