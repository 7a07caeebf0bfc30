using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents view (used in segment collections) that renders circular arc segment on every location change (viewport changes).
    /// </summary>
    public class MapArcSegmentView : MapPathSegmentView
    {
        /// <summary>
        /// Identifies the <see cref="MapArcSegmentView.IsLargeArc"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLargeArcProperty = DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(MapArcSegmentView), new PropertyMetadata(true, new PropertyChangedCallback(IsLargeArcChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapArcSegmentView.Point"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointProperty = DependencyProperty.Register("Point", typeof(Location), typeof(MapArcSegmentView), new PropertyMetadata(PointChangedHandler));

        /// <summary>
        /// Identifies the <see cref="MapArcSegmentView.RotationAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register("RotationAngle", typeof(double), typeof(MapArcSegmentView), new PropertyMetadata(0.0, new PropertyChangedCallback(RotationAngleChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapArcSegmentView.Size"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(Size), typeof(MapArcSegmentView), new PropertyMetadata(Size.Empty, new PropertyChangedCallback(SizeChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapArcSegmentView.SweepDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(MapArcSegmentView), new PropertyMetadata(SweepDirection.Clockwise, new PropertyChangedCallback(SweepDirectionChangedHandler)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapArcSegmentView"/> class.
        /// </summary>
        public MapArcSegmentView()
        {
            // The change handlers below cast SegmentData to ArcSegmentData with "as". If this
            // object were replaced with a different type, the cast would yield null and the
            // handlers would throw a NullReferenceException.
            this.SegmentData = new ArcSegmentData();
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the arc should be greater than 180 degrees (false or true).
        /// </summary>
        public bool IsLargeArc
        {
            get
            {
                return (bool)GetValue(IsLargeArcProperty);
            }

            set
            {
                this.SetValue(IsLargeArcProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the location (in geographic coordinates) of the end position of the arc segment.
        /// </summary>
        public Location Point
        {
            get
            {
                return (Location)this.GetValue(PointProperty);
            }

            set
            {
                this.SetValue(PointProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the degree to which the ellipse is rotated around the x axis.
        /// </summary>
        public double RotationAngle
        {
            get
            {
                return (double)GetValue(RotationAngleProperty);
            }

            set
            {
                this.SetValue(RotationAngleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the x-radius and y-radius (in pixel values) of the elliptical arc that's represented by this segment.
        /// </summary>
        public Size Size
        {
            get
            {
                return (Size)this.GetValue(SizeProperty);
            }

            set
            {
                this.SetValue(SizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the direction that the arc is to be drawn (clockwise or counterclockwise).
        /// </summary>
        public SweepDirection SweepDirection
        {
            get
            {
                return (SweepDirection)this.GetValue(SweepDirectionProperty);
            }

            set
            {
                this.SetValue(SweepDirectionProperty, value);
            }
        }
        /// <summary>
        /// A property change callback runs only when the value actually changes. The registered
        /// default (true) is therefore never pushed to ArcSegmentData, which keeps its own initial
        /// value until the property is set to something different.
        /// </summary>
        private static void IsLargeArcChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // The null check only filters senders of another type. The data object itself is
            // assumed to be present and of the expected type.
            MapArcSegmentView owner = source as MapArcSegmentView;
            if (owner != null)
            {
                ArcSegmentData data = owner.SegmentData as ArcSegmentData;
                data.IsLargeArc = (bool)eventArgs.NewValue;
            }
        }

        private static void PointChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapArcSegmentView owner = source as MapArcSegmentView;
            if (owner != null)
            {
                ArcSegmentData data = owner.SegmentData as ArcSegmentData;
                data.Point = (Location)eventArgs.NewValue;
            }
        }

        private static void RotationAngleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapArcSegmentView owner = source as MapArcSegmentView;
            if (owner != null)
            {
                ArcSegmentData data = owner.SegmentData as ArcSegmentData;
                data.RotationAngle = (double)eventArgs.NewValue;
            }
        }

        /// <summary>
        /// The default Size is Size.Empty, and that value is not forwarded until a different size
        /// is assigned.
        /// </summary>
        private static void SizeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapArcSegmentView owner = source as MapArcSegmentView;
            if (owner != null)
            {
                ArcSegmentData data = owner.SegmentData as ArcSegmentData;
                data.Size = (Size)eventArgs.NewValue;
            }
        }

        /// <summary>
        /// Clockwise is the registered default and is not forwarded on construction, for the same
        /// reason as the other defaults.
        /// </summary>
        private static void SweepDirectionChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapArcSegmentView owner = source as MapArcSegmentView;
            if (owner != null)
            {
                ArcSegmentData data = owner.SegmentData as ArcSegmentData;
                data.SweepDirection = (SweepDirection)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents view (used in segment collections) that renders cubic Bezier segment on every location (viewport) change.
    /// </summary>
    public class MapBezierSegmentView : MapPathSegmentView
    {
        /// <summary>
        /// Identifies the <see cref="MapBezierSegmentView.Point1"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register("Point1", typeof(Location), typeof(MapBezierSegmentView), new PropertyMetadata(Point1ChangedHandler));

        /// <summary>
        /// Identifies the <see cref="MapBezierSegmentView.Point2"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property = DependencyProperty.Register("Point2", typeof(Location), typeof(MapBezierSegmentView), new PropertyMetadata(Point2ChangedHandler));

        /// <summary>
        /// Identifies the <see cref="MapBezierSegmentView.Point3"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point3Property = DependencyProperty.Register("Point3", typeof(Location), typeof(MapBezierSegmentView), new PropertyMetadata(Point3ChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapBezierSegmentView"/> class.
        /// </summary>
        public MapBezierSegmentView()
        {
            // The Point handlers below depend on this being a BezierSegmentData, since they cast
            // SegmentData to that type.
            this.SegmentData = new BezierSegmentData();
        }

        /// <summary>
        /// Gets or sets the location (in geographic coordinates) of the first control point in the cubic Bezier rendering.
        /// </summary>
        public Location Point1
        {
            get
            {
                return (Location)this.GetValue(Point1Property);
            }

            set
            {
                this.SetValue(Point1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the location (in geographic coordinates) of the second control point in the cubic Bezier rendering.
        /// </summary>
        public Location Point2
        {
            get
            {
                return (Location)this.GetValue(Point2Property);
            }

            set
            {
                this.SetValue(Point2Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the location (in geographic coordinates) of the end point of the cubic Bezier rendering.
        /// </summary>
        public Location Point3
        {
            get
            {
                return (Location)this.GetValue(Point3Property);
            }

            set
            {
                this.SetValue(Point3Property, value);
            }
        }

        private static void Point1ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapBezierSegmentView owner = source as MapBezierSegmentView;
            if (owner != null)
            {
                BezierSegmentData data = owner.SegmentData as BezierSegmentData;
                data.Point1 = (Location)eventArgs.NewValue;
            }
        }

        private static void Point2ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapBezierSegmentView owner = source as MapBezierSegmentView;
            if (owner != null)
            {
                BezierSegmentData data = owner.SegmentData as BezierSegmentData;
                data.Point2 = (Location)eventArgs.NewValue;
            }
        }

        private static void Point3ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapBezierSegmentView owner = source as MapBezierSegmentView;
            if (owner != null)
            {
                BezierSegmentData data = owner.SegmentData as BezierSegmentData;
                data.Point3 = (Location)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents a view of segments that stores a collection of geographic locations.
    /// </summary>
    public abstract class MapCollectionSegmentView : MapPathSegmentView
    {
        /// <summary>
        /// Identifies the <see cref="MapCollectionSegmentView.Points"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(LocationCollection), typeof(MapCollectionSegmentView), new PropertyMetadata(PointsChangedHandler));

        /// <summary>
        /// Gets or sets the locations (in geographic coordinates) that describe the Bezier control point and ending point for each curve in this segment.
        /// </summary>
        /// <seealso cref="LocationCollection"/>
        public LocationCollection Points
        {
            get
            {
                return (LocationCollection)this.GetValue(PointsProperty);
            }

            set
            {
                this.SetValue(PointsProperty, value);
            }
        }

        private static void PointsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapCollectionSegmentView owner = source as MapCollectionSegmentView;
            if (owner != null)
            {
                CollectionSegmentData data = owner.SegmentData as CollectionSegmentData;
                // Only the collection reference is forwarded. Edits made inside the same
                // LocationCollection are not observed by this handler.
                data.Points = (LocationCollection)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents view (used in figures) that describes a geometric shape that can be filled and stroked on the map.
    /// </summary>
    public class MapGeometryView : Freezable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapGeometryView"/> class.
        /// </summary>
        public MapGeometryView()
        {
        }

        /// <summary>
        /// Represents geometry data.
        /// </summary>
        public GeometryData GeometryData
        {
            get;

            // The setter is protected so that derived constructors can assign the data object they
            // own once. The change handlers then update that same instance.
            protected set;
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this override in order to create instances for cloning and
            // freezing.
            return new MapGeometryView();
        }
    }

    /// <summary>
    /// Represents view that describes an ellipse.
    /// </summary>
    public class MapEllipseGeometryView : MapGeometryView
    {
        /// <summary>
        /// Identifies the <see cref="MapEllipseGeometryView.Center"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Location), typeof(MapEllipseGeometryView), new PropertyMetadata(Location.Empty, new PropertyChangedCallback(CenterChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapEllipseGeometryView.RadiusX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(MapEllipseGeometryView), new PropertyMetadata(0.0, new PropertyChangedCallback(RadiusXChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapEllipseGeometryView.RadiusY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(MapEllipseGeometryView), new PropertyMetadata(0.0, new PropertyChangedCallback(RadiusYChangedHandler)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapEllipseGeometryView"/> class.
        /// </summary>
        public MapEllipseGeometryView()
        {
            // The ellipse handlers cast GeometryData to EllipseGeometryData and depend on this
            // assignment.
            this.GeometryData = new EllipseGeometryData();
        }

        /// <summary>
        /// Gets or sets the location of the ellipse's center, in geographic coordinates.
        /// </summary>
        public Location Center
        {
            get
            {
                return (Location)this.GetValue(CenterProperty);
            }

            set
            {
                this.SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the radius of the ellipse's x-axis, in pixels.
        /// </summary>
        public double RadiusX
        {
            get
            {
                return (double)this.GetValue(RadiusXProperty);
            }

            set
            {
                this.SetValue(RadiusXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the radius of the ellipse's y-axis, in pixels.
        /// </summary>
        public double RadiusY
        {
            get
            {
                return (double)this.GetValue(RadiusYProperty);
            }

            set
            {
                this.SetValue(RadiusYProperty, value);
            }
        }

        /// <summary>
        /// Location.Empty is the default and is not forwarded until a different center is set.
        /// </summary>
        private static void CenterChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapEllipseGeometryView owner = source as MapEllipseGeometryView;
            if (owner != null)
            {
                EllipseGeometryData data = owner.GeometryData as EllipseGeometryData;
                data.Center = (Location)eventArgs.NewValue;
            }
        }

        private static void RadiusXChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapEllipseGeometryView owner = source as MapEllipseGeometryView;
            if (owner != null)
            {
                EllipseGeometryData data = owner.GeometryData as EllipseGeometryData;
                data.RadiusX = (double)eventArgs.NewValue;
            }
        }

        private static void RadiusYChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapEllipseGeometryView owner = source as MapEllipseGeometryView;
            if (owner != null)
            {
                EllipseGeometryData data = owner.GeometryData as EllipseGeometryData;
                data.RadiusY = (double)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents geometry view that is composite geometry composed from other geometry objects.
    /// </summary>
    [ContentProperty("Children")]
    public class MapGeometryGroupView : MapGeometryView
    {
        /// <summary>
        /// Identifies the <see cref="MapGeometryGroupView.Children"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register("Children", typeof(MapGeometryViewCollection), typeof(MapGeometryGroupView), new PropertyMetadata(null, new PropertyChangedCallback(ChildrenChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapGeometryGroupView.FillRule"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillRuleProperty = DependencyProperty.Register("FillRule", typeof(FillRule), typeof(MapGeometryGroupView), new PropertyMetadata(new PropertyChangedCallback(FillRuleChangedHandler)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapGeometryGroupView"/> class.
        /// </summary>
        public MapGeometryGroupView()
        {
            // The group data is created before Children is set, because setting Children triggers
            // a rebuild that writes into this object.
            this.GeometryData = new GeometryGroupData();
            // Children has no public setter, so the default collection is stored through SetValue
            // here. That call raises ChildrenChangedHandler, which rebuilds the group data from
            // the still empty collection. The CollectionChanged hook on the next line then keeps
            // later edits in sync.
            this.SetValue(ChildrenProperty, new MapGeometryViewCollection());
            ((INotifyCollectionChanged)this.Children).CollectionChanged += this.ChildrenCollectionChanged;
        }

        /// <summary>
        /// Gets the child geometries that this geometry is composed of.
        /// </summary>
        public MapGeometryViewCollection Children
        {
            get
            {
                return (MapGeometryViewCollection)this.GetValue(ChildrenProperty);
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies how the four geometric figures produced by intersecting two geometries determine the composite geometry area.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return (FillRule)this.GetValue(FillRuleProperty);
            }

            set
            {
                this.SetValue(FillRuleProperty, value);
            }
        }

        private static void ChildrenChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapGeometryGroupView owner = source as MapGeometryGroupView;
            if (owner != null)
            {
                MapGeometryViewCollection oldCollection = eventArgs.OldValue as MapGeometryViewCollection;
                if (oldCollection != null)
                {
                    ((INotifyCollectionChanged)oldCollection).CollectionChanged -= owner.ChildrenCollectionChanged;
                }

                MapGeometryCollection newCollection = eventArgs.NewValue as MapGeometryCollection;
                if (newCollection != null)
                {
                    ((INotifyCollectionChanged)newCollection).CollectionChanged += owner.ChildrenCollectionChanged;
                }

                // This rebuild runs after the handlers are swapped, so the data reflects whichever
                // collection is now stored in the property.
                owner.UpdateChildrenInData();
            }
        }

        /// <summary>
        /// FillRule is registered without a default value, so it starts at the enum's zero value,
        /// EvenOdd. That value is not forwarded until it changes.
        /// </summary>
        private static void FillRuleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapGeometryGroupView owner = source as MapGeometryGroupView;
            if (owner != null)
            {
                GeometryGroupData data = owner.GeometryData as GeometryGroupData;
                data.FillRule = (FillRule)eventArgs.NewValue;
            }
        }

        private void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event arguments are ignored. Any add, remove, replace, move or reset causes a
            // full rebuild, whose cost grows with the number of children.
            this.UpdateChildrenInData();
        }

        private void UpdateChildrenInData()
        {
            GeometryGroupData data = this.GeometryData as GeometryGroupData;
            // The rebuild sits between BeginInit and EndInit so that the Clear and every Add are
            // handled as one batch rather than as separate changes.
            data.BeginInit();
            // The data list is rebuilt from scratch on every change, so its order always follows
            // Children, removed views drop out, and a view listed twice is added twice.
            data.Children.Clear();
            // Each child's GeometryData is the object that child's constructor assigned, so later
            // property changes on the child reach the group through that shared instance without
            // another rebuild here.
            foreach (MapGeometryView child in this.Children)
            {
                data.Children.Add(child.GeometryData);
            }

            data.EndInit();
        }
    }

    /// <summary>
    /// Represents collection of map geometries.
    /// </summary>
    public class MapGeometryViewCollection : FreezableCollection<MapGeometryView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapGeometryViewCollection"/> class.
        /// </summary>
        public MapGeometryViewCollection()
        {
        }
    }

    /// <summary>
    /// Represents view (used in segment collections) that renders line segment on every location change (viewport changes).
    /// </summary>
    public class MapLineSegmentView : MapPathSegmentView
    {
        /// <summary>
        /// Identifies the <see cref="MapLineSegmentView.Point"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointProperty = DependencyProperty.Register("Point", typeof(Location), typeof(MapLineSegmentView), new PropertyMetadata(Location.Empty, new PropertyChangedCallback(PointChangedHandler)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLineSegmentView"/> class.
        /// </summary>
        public MapLineSegmentView()
        {
            // The Point handler depends on this being a LineSegmentData.
            this.SegmentData = new LineSegmentData();
        }

        /// <summary>
        /// Gets or sets the point that describes the end of the line.
        /// </summary>
        public Location Point
        {
            get
            {
                return (Location)this.GetValue(PointProperty);
            }

            set
            {
                this.SetValue(PointProperty, value);
            }
        }

        private static void PointChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapLineSegmentView owner = source as MapLineSegmentView;
            if (owner != null)
            {
                LineSegmentData data = owner.SegmentData as LineSegmentData;
                data.Point = (Location)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents view that describes a figure described by sequence of segments that are connected.
    /// </summary>
    [ContentProperty("Segments")]
    public class MapPathFigureView : Freezable
    {
        /// <summary>
        /// Identifies the <see cref="MapPathFigureView.IsClosed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register("IsClosed", typeof(bool), typeof(MapPathFigureView), new PropertyMetadata(false, new PropertyChangedCallback(IsClosedChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapPathFigureView.IsFilled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFilledProperty = DependencyProperty.Register("IsFilled", typeof(bool), typeof(MapPathFigureView), new PropertyMetadata(true, new PropertyChangedCallback(IsFilledChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapPathFigureView.Segments"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SegmentsProperty = DependencyProperty.Register("Segments", typeof(MapPathSegmentViewCollection), typeof(MapPathFigureView), new PropertyMetadata(null, new PropertyChangedCallback(SegmentsChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapPathFigureView.StartPoint"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Location), typeof(MapPathFigureView), new PropertyMetadata(Location.Empty, new PropertyChangedCallback(StartPointChangedHandler)));
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPathFigureView"/> class.
        /// </summary>
        public MapPathFigureView()
        {
            // FigureData must exist before Segments is set, because the Segments callback writes
            // into it.
            this.FigureData = new PathFigureData();
            // Segments has no public setter, so the default collection is stored through SetValue.
            // That raises SegmentsChangedHandler and syncs the still empty list into FigureData
            // before the hook on the next line is attached.
            this.SetValue(SegmentsProperty, new MapPathSegmentViewCollection());
            ((INotifyCollectionChanged)this.Segments).CollectionChanged += this.SegmentsCollectionChanged;
        }

        /// <summary>
        /// Gets the path figure data that this path figure is subset of.
        /// </summary>
        public PathFigureData FigureData
        {
            get;

            protected set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the figure is connected back to its own start point.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return (bool)this.GetValue(IsClosedProperty);
            }

            set
            {
                this.SetValue(IsClosedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the figure is drawn filled or just as outline.
        /// </summary>
        public bool IsFilled
        {
            get
            {
                return (bool)this.GetValue(IsFilledProperty);
            }

            set
            {
                this.SetValue(IsFilledProperty, value);
            }
        }

        /// <summary>
        /// Gets the collection of segments that make up this figure.
        /// </summary>
        public MapPathSegmentViewCollection Segments
        {
            get
            {
                return (MapPathSegmentViewCollection)this.GetValue(SegmentsProperty);
            }
        }

        /// <summary>
        /// Gets or sets the geographic coordinates location at which this figure begins.
        /// </summary>
        public Location StartPoint
        {
            get
            {
                return (Location)this.GetValue(StartPointProperty);
            }

            set
            {
                this.SetValue(StartPointProperty, value);
            }
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new MapPathFigureView();
        }

        /// <summary>
        /// IsClosed defaults to false and IsFilled to true. Neither value is pushed to
        /// PathFigureData until it changes.
        /// </summary>
        private static void IsClosedChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigureView owner = source as MapPathFigureView;
            if (owner != null)
            {
                PathFigureData data = owner.FigureData;
                data.IsClosed = (bool)eventArgs.NewValue;
            }
        }

        private static void IsFilledChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigureView owner = source as MapPathFigureView;
            if (owner != null)
            {
                PathFigureData data = owner.FigureData;
                data.IsFilled = (bool)eventArgs.NewValue;
            }
        }

        private static void SegmentsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigureView owner = source as MapPathFigureView;
            if (owner != null)
            {
                MapPathSegmentCollection oldCollection = eventArgs.OldValue as MapPathSegmentCollection;
                if (oldCollection != null)
                {
                    ((INotifyCollectionChanged)oldCollection).CollectionChanged -= owner.SegmentsCollectionChanged;
                }

                MapPathSegmentCollection newCollection = eventArgs.NewValue as MapPathSegmentCollection;
                if (newCollection != null)
                {
                    ((INotifyCollectionChanged)newCollection).CollectionChanged += owner.SegmentsCollectionChanged;
                }

                // The data is refreshed after the handlers are swapped, so a replaced collection
                // is reflected at once.
                owner.UpdateSegmentsInData();
            }
        }

        private static void StartPointChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigureView owner = source as MapPathFigureView;
            if (owner != null)
            {
                PathFigureData data = owner.FigureData;
                data.StartPoint = (Location)eventArgs.NewValue;
            }
        }

        private void SegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateSegmentsInData();
        }

        private void UpdateSegmentsInData()
        {
            PathFigureData data = this.FigureData;
            // Unlike the group and path geometry rebuilds, this one is not wrapped in BeginInit
            // and EndInit, so the Clear and each Add reach PathFigureData one at a time.
            data.Segments.Clear();
            // The segment list is rebuilt in the same order as Segments. Each entry is the
            // SegmentData object the segment view created in its constructor.
            foreach (MapPathSegmentView segment in this.Segments)
            {
                data.Segments.Add(segment.SegmentData);
            }
        }
    }

    /// <summary>
    /// Represents a typed collection of path figure views.
    /// </summary>
    public class MapPathFigureViewCollection : FreezableCollection<MapPathFigureView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPathFigureViewCollection"/> class.
        /// </summary>
        public MapPathFigureViewCollection()
        {
        }
    }

    /// <summary>
    /// Represents view that describes a complex shape that can be filled and stroked on the map.
    /// </summary>
    [ContentProperty("Figures")]
    public class MapPathGeometryView : MapGeometryView
    {
        /// <summary>
        /// Identifies the <see cref="MapPathGeometryView.Figures"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FiguresProperty = DependencyProperty.Register("Figures", typeof(MapPathFigureViewCollection), typeof(MapPathGeometryView), new PropertyMetadata(null, new PropertyChangedCallback(FiguresChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapPathGeometryView.FillRule"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillRuleProperty = DependencyProperty.Register("FillRule", typeof(FillRule), typeof(MapPathGeometryView), new PropertyMetadata(new PropertyChangedCallback(FillRuleChangedHandler)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPathGeometryView"/> class.
        /// </summary>
        public MapPathGeometryView()
        {
            // The path data is created before Figures is set, because the Figures callback
            // rebuilds into it.
            this.GeometryData = new PathGeometryData();
            // Figures has no public setter, so the default collection is stored through SetValue.
            // That raises FiguresChangedHandler, which subscribes to the new collection and
            // rebuilds the empty figure list.
            this.SetValue(FiguresProperty, new MapPathFigureViewCollection());
            ((INotifyCollectionChanged)this.Figures).CollectionChanged += this.FiguresCollectionChanged;
        }

        /// <summary>
        /// Gets the collection of figures that characterize the path geometry.
        /// </summary>
        public MapPathFigureViewCollection Figures
        {
            get
            {
                return (MapPathFigureViewCollection)this.GetValue(FiguresProperty);
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies how the interior of the path geometry is determined.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return (FillRule)this.GetValue(FillRuleProperty);
            }

            set
            {
                this.SetValue(FillRuleProperty, value);
            }
        }

        private static void FiguresChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathGeometryView owner = source as MapPathGeometryView;
            if (owner != null)
            {
                MapPathFigureViewCollection oldCollection = eventArgs.OldValue as MapPathFigureViewCollection;
                if (oldCollection != null)
                {
                    ((INotifyCollectionChanged)oldCollection).CollectionChanged -= owner.FiguresCollectionChanged;
                }

                MapPathFigureViewCollection newCollection = eventArgs.NewValue as MapPathFigureViewCollection;
                if (newCollection != null)
                {
                    ((INotifyCollectionChanged)newCollection).CollectionChanged += owner.FiguresCollectionChanged;
                }

                // The handlers are moved from the old collection to the new one before the
                // rebuild, so edits to a detached collection no longer reach this geometry.
                owner.UpdateFiguresInData();
            }
        }

        /// <summary>
        /// As with the group view, the unset FillRule is EvenOdd and is forwarded only on change.
        /// </summary>
        private static void FillRuleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathGeometryView owner = source as MapPathGeometryView;
            if (owner != null)
            {
                PathGeometryData data = owner.GeometryData as PathGeometryData;
                data.FillRule = (FillRule)eventArgs.NewValue;
            }
        }

        private void FiguresCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateFiguresInData();
        }

        private void UpdateFiguresInData()
        {
            PathGeometryData data = this.GeometryData as PathGeometryData;
            // The figure list is cleared and refilled inside one BeginInit and EndInit batch, so
            // the data sees a single update per collection change.
            data.BeginInit();
            data.Figures.Clear();
            // The figure order in the data follows Figures. Each entry is the FigureData instance
            // owned by that figure view.
            foreach (MapPathFigureView figure in this.Figures)
            {
                data.Figures.Add(figure.FigureData);
            }

            data.EndInit();
        }
    }

    /// <summary>
    /// Represents a typed collection of path segment views.
    /// </summary>
    public class MapPathSegmentViewCollection : FreezableCollection<MapPathSegmentView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPathSegmentViewCollection"/> class.
        /// </summary>
        public MapPathSegmentViewCollection()
        {
        }
    }

    /// <summary>
    /// Represents view (used in segment collections) that renders one or more cubic Bezier curves on every location change (viewport changes).
    /// </summary>
    public class MapPolyBezierSegmentView : MapCollectionSegmentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolyBezierSegmentView"/> class.
        /// </summary>
        public MapPolyBezierSegmentView()
        {
            // CollectionSegmentData is reached through this object, so the Points handler requires
            // a data type that derives from it.
            this.SegmentData = new PolyBezierSegmentData();
        }
    }

    /// <summary>
    /// Represents view (used in segment collections) that renders connected series of one or more line segments on every location change (viewport changes).
    /// </summary>
    public class MapPolyLineSegmentView : MapCollectionSegmentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolyLineSegmentView"/> class.
        /// </summary>
        public MapPolyLineSegmentView()
        {
            this.SegmentData = new PolyLineSegmentData();
        }
    }

    /// <summary>
    /// Represents view (used in segment collections) that renders one or more quadratic Bezier curves on every location change (viewport changes).
    /// </summary>
    public class MapPolyQuadraticBezierSegmentView : MapCollectionSegmentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolyQuadraticBezierSegmentView"/> class.
        /// </summary>
        public MapPolyQuadraticBezierSegmentView()
        {
            this.SegmentData = new PolyQuadraticBezierSegmentData();
        }
    }

    /// <summary>
    /// Represents a quadratic Bezier curve.
    /// </summary>
    public class MapQuadraticBezierSegmentView : MapPathSegmentView
    {
        /// <summary>
        /// Identifies the <see cref="MapQuadraticBezierSegmentView.Point1"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register("Point1", typeof(Location), typeof(MapQuadraticBezierSegmentView), new PropertyMetadata(Point1ChangedHandler));

        /// <summary>
        /// Identifies the <see cref="MapQuadraticBezierSegmentView.Point2"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property = DependencyProperty.Register("Point2", typeof(Location), typeof(MapQuadraticBezierSegmentView), new PropertyMetadata(Point2ChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapQuadraticBezierSegmentView"/> class.
        /// </summary>
        public MapQuadraticBezierSegmentView()
        {
            // The Point handlers below cast SegmentData to QuadraticBezierSegmentData.
            this.SegmentData = new QuadraticBezierSegmentData();
        }

        /// <summary>
        /// Gets or sets the control point of the quadratic Bezier curve.
        /// </summary>
        public Location Point1
        {
            get
            {
                return (Location)this.GetValue(Point1Property);
            }

            set
            {
                this.SetValue(Point1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the end point of the quadratic Bezier curve.
        /// </summary>
        public Location Point2
        {
            get
            {
                return (Location)this.GetValue(Point2Property);
            }

            set
            {
                this.SetValue(Point2Property, value);
            }
        }

        private static void Point1ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapQuadraticBezierSegmentView owner = source as MapQuadraticBezierSegmentView;
            if (owner != null)
            {
                QuadraticBezierSegmentData data = owner.SegmentData as QuadraticBezierSegmentData;
                data.Point1 = (Location)eventArgs.NewValue;
            }
        }

        private static void Point2ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapQuadraticBezierSegmentView owner = source as MapQuadraticBezierSegmentView;
            if (owner != null)
            {
                QuadraticBezierSegmentData data = owner.SegmentData as QuadraticBezierSegmentData;
                data.Point2 = (Location)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents view that describes rectangle geometry.
    /// </summary>
    public class MapRectangleGeometryView : MapGeometryView
    {
        /// <summary>
        /// Identifies the <see cref="MapRectangleGeometryView.Point1"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register("Point1", typeof(Location), typeof(MapRectangleGeometryView), new PropertyMetadata(Location.Empty, new PropertyChangedCallback(Point1ChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapRectangleGeometryView.Point2"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property = DependencyProperty.Register("Point2", typeof(Location), typeof(MapRectangleGeometryView), new PropertyMetadata(Location.Empty, new PropertyChangedCallback(Point2ChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapRectangleGeometryView.RadiusX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(MapRectangleGeometryView), new PropertyMetadata(0.0, new PropertyChangedCallback(RadiusXChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapRectangleGeometryView.RadiusY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(MapRectangleGeometryView), new PropertyMetadata(0.0, new PropertyChangedCallback(RadiusYChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="MapRectangleGeometryView.Rect"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectProperty = DependencyProperty.Register("Rect", typeof(LocationRect), typeof(MapRectangleGeometryView), new PropertyMetadata(default(LocationRect), new PropertyChangedCallback(RectChangedHandler)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapRectangleGeometryView"/> class.
        /// </summary>
        public MapRectangleGeometryView()
        {
            // Rect, Point1, Point2 and the radii are each forwarded independently. This view does
            // not reconcile Rect with the two corner points.
            this.GeometryData = new RectangleGeometryData();
        }

        /// <summary>
        /// Gets or sets the location of the corner specified by the rectangle's X and Y properties, in geographic coordinates.
        /// </summary>
        public Location Point1
        {
            get
            {
                return (Location)this.GetValue(Point1Property);
            }

            set
            {
                this.SetValue(Point1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the location of the corner specified by the sum of the rectangle's X and Width properties
        /// and the sum of its Y and Height properties.
        /// </summary>
        public Location Point2
        {
            get
            {
                return (Location)this.GetValue(Point2Property);
            }

            set
            {
                this.SetValue(Point2Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the x-radius of the ellipse that is used to round the corners of the rectangle.
        /// </summary>
        public double RadiusX
        {
            get
            {
                return (double)this.GetValue(RadiusXProperty);
            }

            set
            {
                this.SetValue(RadiusXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the y-radius of the ellipse that is used to round the corners of the rectangle.
        /// </summary>
        public double RadiusY
        {
            get
            {
                return (double)this.GetValue(RadiusYProperty);
            }

            set
            {
                this.SetValue(RadiusYProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the location, size, and local coordinate system of the rectangle.
        /// </summary>
        public LocationRect Rect
        {
            get
            {
                return (LocationRect)this.GetValue(RectProperty);
            }

            set
            {
                this.SetValue(RectProperty, value);
            }
        }

        private static void Point1ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangleGeometryView owner = source as MapRectangleGeometryView;
            if (owner != null)
            {
                RectangleGeometryData data = owner.GeometryData as RectangleGeometryData;
                data.Point1 = (Location)eventArgs.NewValue;
            }
        }

        private static void Point2ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangleGeometryView owner = source as MapRectangleGeometryView;
            if (owner != null)
            {
                RectangleGeometryData data = owner.GeometryData as RectangleGeometryData;
                data.Point2 = (Location)eventArgs.NewValue;
            }
        }

        private static void RadiusXChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangleGeometryView owner = source as MapRectangleGeometryView;
            if (owner != null)
            {
                RectangleGeometryData data = owner.GeometryData as RectangleGeometryData;
                data.RadiusX = (double)eventArgs.NewValue;
            }
        }

        private static void RadiusYChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangleGeometryView owner = source as MapRectangleGeometryView;
            if (owner != null)
            {
                RectangleGeometryData data = owner.GeometryData as RectangleGeometryData;
                data.RadiusY = (double)eventArgs.NewValue;
            }
        }

        /// <summary>
        /// The default is default(LocationRect), and it is not forwarded until a different
        /// rectangle is assigned.
        /// </summary>
        private static void RectChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangleGeometryView owner = source as MapRectangleGeometryView;
            if (owner != null)
            {
                RectangleGeometryData data = owner.GeometryData as RectangleGeometryData;
                data.Rect = (LocationRect)eventArgs.NewValue;
            }
        }
    }
}
