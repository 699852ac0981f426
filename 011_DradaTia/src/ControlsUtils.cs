/*
 * Walks up the visual tree from an element, itself included, to the nearest TParent, and returns
 * null on reaching a TLimit element or the root.
 */
using System.Windows;
using System.Windows.Media;

namespace DradaTia
{
	class ControlsUtils
	{
		//--------------------------------------------------
		public static TParent FindVisualParent<TParent, TLimit>(DependencyObject obj) where TParent : DependencyObject
		{
			while (obj != null)
			{
				if (obj is TParent)
				{
					return (TParent)obj;
				}

				if (obj is TLimit)
				{
					break;
				}

				obj = VisualTreeHelper.GetParent(obj);
			}

			return null;
		}
	}
}
