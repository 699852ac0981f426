/*
 * Models a routed link between a source and a sink connector and keeps the data needed to draw it.
 * On construction it registers itself in both connectors' Connections lists. UpdatePathGeometry
 * reads both connectors' info, builds an elbowed polyline, stores it through the PathGeometry
 * property and collects circle markers for the bends in GeometryGroup. Setting PathGeometry
 * recomputes the sink anchor position and angle, and each change raises PropertyChanged so bound
 * views can refresh.
 */
namespace DradaTia
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  public class Connection : Control, INotifyPropertyChanged
  {
    private Connector _source;
    private Connector _sink;
    private PathGeometry _pathGeometry;
    private Point _anchorPositionSink;
    private double _anchorAngleSink;
    /// <summary>
    /// Holds the bend markers; it is cleared and refilled on every UpdatePathGeometry call.
    /// </summary>
    private GeometryGroup _geometryGroup = new GeometryGroup();

    public Connection(Connector source, Connector sink)
    {
      this._source = source;
      this._sink = sink;

      // Registering with both ends lets each connector reach the connections attached to it.
      this._source.Connections.Add(this);
      this._sink.Connections.Add(this);
    }

    public Connector Source
    {
      get { return this._source; }
    }

    public Connector Sink
    {
      get { return this._sink; }
    }

    public PathGeometry PathGeometry
    {
      get
      {
        return this._pathGeometry;
      }

      set
      {
        // Geometries are compared by their string form, so an identical recomputed route does not
        // trigger anchor updates or change notifications.
        if (!PathGeometryEquals(_pathGeometry, value))
        {
          this._pathGeometry = value;
          this.UpdateAnchorPosition();
          this.OnPropertyChanged("PathGeometry");
        }
      }
    }

    private bool PathGeometryEquals(PathGeometry left, PathGeometry right)
    {
      if (left == right)
        return true;

      if (left == null || right == null)
        return false;

      return left.ToString() == right.ToString();
    }

    public GeometryGroup GeometryGroup
    {
      get { return this._geometryGroup; }
    }

    public Point AnchorPositionSink
    {
      get
      {
        return this._anchorPositionSink;
      }

      set
      {
        if (this._anchorPositionSink != value)
        {
          this._anchorPositionSink = value;
          this.OnPropertyChanged("AnchorPositionSink");
        }
      }
    }

    public double AnchorAngleSink
    {
      get
      {
        return this._anchorAngleSink;
      }

      set
      {
        if (this._anchorAngleSink != value)
        {
          this._anchorAngleSink = value;
          this.OnPropertyChanged("AnchorAngleSink");
        }
      }
    }

    internal static List<Point> GetConnectionLine(ConnectorInfo source, ConnectorInfo sink)
    {
      List<Point> points = new List<Point>();
      // Five route points: the source stepped out 5 and 10, one elbow, the sink stepped out 20,
      // then 15. For a Right source at (0,0) and a Left sink at (100,50) this gives (5,0), (10,0),
      // (10,50), (80,50), (85,50).
      points.Add(GetShiftedPoint(source, 5));

      Point point = GetShiftedPoint(source, 10);
      Point point2 = GetShiftedPoint(sink, 20);

      points.Add(point);
      // For a Top or Bottom sink the elbow takes the sink's X and the source's Y; otherwise it
      // takes the source's X and the sink's Y.
      if (sink.Orientation == ConnectorOrientation.Bottom || sink.Orientation == ConnectorOrientation.Top)
        points.Add(new Point(point2.X, point.Y));
      else
        points.Add(new Point(point.X, point2.Y));
      points.Add(point2);
      points.Add(GetShiftedPoint(sink, 15));

      return points;
    }

    /// <summary>
    /// Gets a shifted point form the spcified connector.
    /// </summary>
    /// <param name="info">The connector.</param>
    /// <param name="offset">The shift.</param>
    /// <returns>Returns the shifted point.</returns>
    internal static Point GetShiftedPoint(ConnectorInfo info, double offset)
    {
      // Moves the point outward from its shape along the connector's side; an orientation not
      // matched here returns the position unchanged.
      switch (info.Orientation)
      {
        case ConnectorOrientation.Bottom:
          return new Point(
              info.Position.X,
              info.Position.Y + offset);

        case ConnectorOrientation.Top:
          return new Point(
              info.Position.X,
              info.Position.Y - offset);

        case ConnectorOrientation.Left:
          return new Point(
              info.Position.X - offset,
              info.Position.Y);

        case ConnectorOrientation.Right:
          return new Point(
              info.Position.X + offset,
              info.Position.Y);
      }

      return info.Position;
    }

    public void UpdatePathGeometry()
    {
      if (Source != null && Sink != null)
      {
        _geometryGroup.Children.Clear();

        PathGeometry geometry = new PathGeometry();
        List<Point> points = GetConnectionLine(Source.GetInfo(), Sink.GetInfo());
        Point p1, p2;

        if (points.Count > 0)
        {
          PathFigure figure = new PathFigure();
          p1 = points[0];
          figure.StartPoint = p1;
          // The first point becomes StartPoint, so it is taken out before the rest form the
          // polyline.
          points.Remove(p1);
          figure.Segments.Add(new PolyLineSegment(points, true));
          geometry.Figures.Add(figure);

          PathGeometry = geometry;

          p2 = points[0];
          points.Remove(p2);

          foreach (Point p in points)
          {
            // A circle goes on the middle point p2 unless p1, p2 and p all share X or all share Y.
            // In the sample route (10,0) and (10,50) get markers, while (80,50) does not because
            // its neighbours share Y 50; the last point is never tested.
            if ((p1.X != p2.X || p.X != p2.X) && (p1.Y != p2.Y || p.Y != p2.Y))
            {
              EllipseGeometry eg = new EllipseGeometry();
              eg.Center = p2;
              // Each bend marker is a circle of radius 4.
              eg.RadiusX = 4;
              eg.RadiusY = 4;
              _geometryGroup.Children.Add(eg);
            }

            p1 = p2;
            p2 = p;
          }
        }
      }
    }

    private void UpdateAnchorPosition()
    {
      var geometry = PathGeometry;

      Point p1, p2;

      geometry.GetPointAtFractionLength(0, out p1, out p2);
      Point p3, p4;

      // At fraction 1 the call yields the route's end point and its tangent direction.
      geometry.GetPointAtFractionLength(1, out p3, out p4);

      // The tangent is converted to degrees: a tangent of (1,0) gives 0 and (0,1) gives 90.
      AnchorAngleSink = Math.Atan2(p4.Y, p4.X) * 180 / Math.PI;

      p1.Offset(-p2.X * 5, -p2.Y * 5);
      // The anchor is pushed 5 tangent lengths beyond the end of the route.
      p3.Offset(p4.X * 5, p4.Y * 5);

      AnchorPositionSink = p3;
    }

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Fired when an property changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Called when a property has beed changed.
    /// </summary>
    /// <param name="name">Name of the property.</param>
    protected void OnPropertyChanged(string name)
    {
      // Copying the handler to a local means the null check and the call use the same delegate
      // instance.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }

    #endregion
  }
}
