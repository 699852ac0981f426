/*
 * Climbs the visual tree from obj and returns the first element of type TParent, or obj itself if
 * it matches. It returns null if the root or a TLimit element comes first.
 */
using System.Windows;
using System.Windows.Media;

namespace SLStreamerLite
{
    class ControlsUtils
    {
        public static TParent FindVisualParent<TParent, TLimit>(DependencyObject obj)
                where TParent : DependencyObject
        {
            while (obj != null && !(obj is TParent))
            {
                if (obj is TLimit)
                {
                    return null;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj as TParent;
        }
    }
}
