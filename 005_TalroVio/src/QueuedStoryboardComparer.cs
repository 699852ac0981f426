using System.Collections.Generic;
using TitlePluginsInterfaces.Helpers;

namespace TalroVio
{
    /// <summary>
    /// Treats queued storyboards as equal when their types match, so a set or distinct check keeps
    /// one entry per storyboard type.
    /// </summary>
    internal class QueuedStoryboardComparer<T> : IEqualityComparer<QueuedStoryboard<T>> where T : struct
    {
        public bool Equals(QueuedStoryboard<T> x, QueuedStoryboard<T> y)
        {
            return x.SbType.Equals(y.SbType);
        }

        // If Equals() returns true for a pair of objects
        // then GetHashCode() must return the same value for these objects.

        public int GetHashCode(QueuedStoryboard<T> obj)
        {
            return obj.SbType.GetHashCode();
        }
    }
}
