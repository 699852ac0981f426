/*
 * Immutable queue entry that pairs a value-type storyboard kind, such as an enum value, with an
 * optional tag.
 */
namespace TitlePluginsInterfaces.Helpers
{
    public class QueuedStoryboard<T> where T : struct
    {
        public T SbType { get; }

        public object Tag { get; }

        public QueuedStoryboard(T sbType, object tag = null)
        {
            SbType = sbType;
            Tag = tag;
        }
    }
}
