/*
 * Draws a connection between two component controls as a bent line with an arrowhead. Callers pass
 * two absolute points to SetPoints, which sizes the control to their bounding box and publishes a
 * PathGeometry in local coordinates. The geometry is exposed through a dependency property so that
 * markup can bind to it.
 */
namespace SLStreamerLite
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using SLGraphClient;

  /// <summary>
  /// Interaction logic for ConnectionControl.xaml
  /// </summary>
  public partial class ConnectionControl : UserControl
  {
    public static readonly DependencyProperty PathGeometryProperty =
      DependencyProperty.Register("PathGeometry", typeof(PathGeometry), typeof(ConnectionControl),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    private ComponentControl source;
    private ComponentControl sink;

    /// <summary>
    /// Half-length of the arrowhead in device-independent units; the chevron spans twice this value
    /// vertically.
    /// </summary>
    private double arrowSize = 3.0;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectionControl"/> class.
    /// </summary>
    public ConnectionControl(ComponentControl source, ComponentControl sink)
    {
      InitializeComponent();

      this.source = source;
      this.sink = sink;
    }

    /// <summary>
		/// Gets or sets the pathgeomtry.
		/// </summary>
		public PathGeometry PathGeometry
    {
      get { return (PathGeometry)GetValue(PathGeometryProperty); }
      set { SetValue(PathGeometryProperty, value); }
    }

    /// <summary>
		/// Gets the source component.
		/// </summary>
		public ComponentControl Source
    {
      get
      {
        return this.source;
      }
    }

    /// <summary>
		/// Gets the sink component.
		/// </summary>
		public ComponentControl Sink
    {
      get
      {
        return this.sink;
      }
    }

    internal void SetPoints(Point startPoint, Point endPoint)
    {
      // The control covers the bounding box of the two points; for start (10,50) and end (110,20)
      // this gives Width 100 and Height 30.
      this.Width = Math.Abs(endPoint.X - startPoint.X);
      this.Height = Math.Abs(endPoint.Y - startPoint.Y);

      PathFigureCollection figures = new PathFigureCollection();

      PathFigure figure = new PathFigure();
      // Y grows downward, so a start lying below the end begins at the bottom edge: in the example
      // the figure starts at (0,30).
      figure.StartPoint = new Point(0, Math.Max(0, startPoint.Y - endPoint.Y));

      // Converts the end into local coordinates, here (100,0), so it sits at the opposite vertical
      // edge from the start.
      endPoint = new Point(endPoint.X - startPoint.X, Math.Max(0, endPoint.Y - startPoint.Y));
      PathSegmentCollection segments = new PathSegmentCollection();
      // Flat run to a quarter of MinWidth, a slanted run to three quarters that changes height,
      // then a flat run to the end, so the bend depends on MinWidth rather than the actual width.
      segments.Add(new LineSegment(new Point(this.MinWidth / 4, figure.StartPoint.Y), true));
      segments.Add(new LineSegment(new Point(3 * this.MinWidth / 4, endPoint.Y), true));
      segments.Add(new LineSegment(new Point(endPoint.X, endPoint.Y), true));
      figure.Segments = segments;
      figures.Add(figure);

      // A separate open figure forms a chevron whose tip is the end point and whose arms reach
      // back arrowSize to the left.
      figure = new PathFigure();
      figure.StartPoint = new Point(endPoint.X - this.arrowSize, endPoint.Y - this.arrowSize);
      segments = new PathSegmentCollection();
      segments.Add(new LineSegment(new Point(endPoint.X, endPoint.Y), true));
      segments.Add(new LineSegment(new Point(endPoint.X - this.arrowSize, endPoint.Y + this.arrowSize), true));
      figure.Segments = segments;

      figures.Add(figure);

      PathGeometry geometry = new PathGeometry();
      geometry.Figures = figures;
      // Assigning the dependency property publishes the new geometry in one step, after both
      // figures are built.
      PathGeometry = geometry;
    }
  }
}
