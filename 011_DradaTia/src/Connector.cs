/*
 * A connection point on a graph item. Each connector finds its item through its DataContext and
 * keeps a list of attached Connection objects. On request it reports its geometry, in the
 * coordinates of the nearest enclosing GraphPanel, as a ConnectorInfo snapshot.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DradaTia
{
	public class Connector : Control, System.ComponentModel.INotifyPropertyChanged
	{
		UserControl _graphItem;
		List<Connection> connections;

        public ConnectorOrientation Orientation { get; set; }

        /// <summary>
        /// Cached on the first non-null result; if DataContext is not a UserControl, null is
        /// returned and the lookup is repeated on the next call.
        /// </summary>
        public UserControl GraphItem
        {
            get
            {
                if (_graphItem == null)
                {
                    _graphItem = DataContext as UserControl;
                }
                return _graphItem;
            }
        }

        /// <summary>
        /// Created on first access, so callers never get null.
        /// </summary>
        public List<Connection> Connections
        {
            get
            {
                if (connections == null)
                {
                    connections = new List<Connection>();
                }
                return connections;
            }
        }

        internal ConnectorInfo GetInfo()
        {
            ConnectorInfo ci = new ConnectorInfo();
            GraphPanel gp = GetGraphPanel(GraphItem);
            ci.ComponentPosition = GraphItem.TranslatePoint(new Point(0, 0), gp);
            ci.ComponentSize = new Size(GraphItem.ActualWidth, GraphItem.ActualHeight);
            ci.Orientation = Orientation;
            // The connector's centre is computed from the set Width and Height, not the rendered
            // size, so both must be set for this to be the middle.
            ci.Position = TranslatePoint(new Point(Width / 2, Height / 2), gp);
            return ci;
        }

        /// <summary>
        /// Returns element itself when it is a GraphPanel, or null if none is found up to the root.
        /// </summary>
        GraphPanel GetGraphPanel(DependencyObject element)
        {
            while (element != null && !(element is GraphPanel))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element as GraphPanel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string name = "")
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// A plain value snapshot: later layout changes do not update it.
	/// </summary>
	internal struct ConnectorInfo
    {
        public Point ComponentPosition
        {
            get;
            set;
        }

        public Size ComponentSize
        {
            get;
            set;
        }

        public Point Position
        {
            get;
            set;
        }

        public ConnectorOrientation Orientation
        {
            get;
            set;
        }
    }
}
