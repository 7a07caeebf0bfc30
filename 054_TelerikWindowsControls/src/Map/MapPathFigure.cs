/*
 * Keeps one map figure, a start location plus an ordered list of map segments, in step with a WPF
 * PathFigure drawn on a map canvas. Changes to the start point, the segment list or the attached
 * map run OnFigureChanged. It first recalculates the geographic bounds in UpdateLocation and then,
 * once a map is attached, rebuilds the WPF figure in UpdateFigure. UpdateLocation chains the
 * segments, handing each one the previous segment's end point as its start, and merges their
 * bounding boxes. Bound changes are announced through FigureBoundsChanged, the map and canvas are
 * held only weakly, and clearing the canvas detaches and empties the figure.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a single contiguous series of connected lines and curves.
    /// A path figure is a segment of a path that must be fully enclosed, and is either "open" or "closed." An open path figure 
    /// has a starting and ending point that are not the same point, and is similar to a polyline. A closed path figure has coincident
    /// points for the starting and ending points, and is similar to a polygon.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Segments")]
    public class MapPathFigure : DependencyObject
    {
        #region DependencyProperties    

        /// <summary>
        /// Identifies the IsClosed dependency property.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty =
            DependencyProperty.Register("IsClosed", typeof(bool), typeof(MapPathFigure),
            new PropertyMetadata(true, IsClosedPropertyChangedHandler));

        /// <summary>
        /// Identifies the IsFilled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFilledProperty =
            DependencyProperty.Register("IsFilled", typeof(bool), typeof(MapPathFigure),
            new PropertyMetadata(true, IsFilledePropertyChangedHandler));

        /// <summary>
        /// Identifies the Segments dependency property.
        /// </summary>
        public static readonly DependencyProperty SegmentsProperty =
            DependencyProperty.Register("Segments", typeof(MapPathSegmentCollection), typeof(MapPathFigure),
            new PropertyMetadata(null, SegmentsChangedHandler));

        /// <summary>
        /// Identifies the StartPoint dependency property.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Location), typeof(MapPathFigure),
            new PropertyMetadata(Location.Empty, PropertyChangedHandler));

        #endregion

        /// <summary>
        /// Initializes a new instance of the MapPathFigure class.
        /// </summary>
        public MapPathFigure()
        {
            // Replacing the default null with a fresh collection fires SegmentsChangedHandler,
            // which subscribes to the collection and runs a first, empty bounds calculation.
            this.SetValue(SegmentsProperty, new MapPathSegmentCollection());
        }

        #region Internal Properties

        /// <summary>
        /// Width is the longitude span and Height the latitude span of the figure's bounding box,
        /// as set by UpdateLocation; every assignment raises FigureBoundsChanged, even when the
        /// value is unchanged.
        /// </summary>
        internal Size GeoSize
        {
            get { return this.geoSize; }
            set
            {
                this.geoSize = value;
                this.RaiseFigureBoundsChanged();
            }
        }

        /// <summary>
        /// Held through a WeakReference, so the figure does not keep the canvas alive; a collected
        /// canvas reads as null.
        /// </summary>
        internal MapCanvas MapCanvas
        {
            get
            {
                if (this.mapCanvas != null && this.mapCanvas.IsAlive)
                {
                    return this.mapCanvas.Target as MapCanvas;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                this.mapCanvas = (value != null) ? new WeakReference(value) : null;
                // Detaching the canvas releases the figure: event handlers are removed, and both
                // the map segments and the WPF segments are cleared.
                if (value == null)
                {
                    this.ReleaseFigure();
                }
            }
        }

        internal RadMap MapControl
        {
            get
            {
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    return this.mapControl.Target as RadMap;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                RadMap oldMap = null;
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    oldMap = this.mapControl.Target as RadMap;
                }
                this.mapControl = (value != null) ? new WeakReference(value) : null;
                // Rebuilds only when a different, non-null map is assigned; assigning the same map
                // again or null leaves bounds and drawing as they are.
                if (oldMap != value && value != null)
                {
                    this.OnFigureChanged();
                }
            }
        }

        /// <summary>
        /// Top-left corner of the bounding box, with the highest latitude and lowest longitude
        /// found by UpdateLocation, or Location.Empty when neither the start point nor any segment
        /// supplies one.
        /// </summary>
        internal Location Northwest
        {
            get { return this.northwest; }
            set 
            {
                this.northwest = value;
                this.RaiseFigureBoundsChanged();
            }
        }

        /// <summary>
        /// WPF figure that UpdateFigure rebuilds in pixel coordinates; this class never replaces
        /// the instance, so a geometry that added it sees each rebuild.
        /// </summary>
        internal System.Windows.Media.PathFigure PathFigure
        {
            get { return this.pathFigure; }
        }

        /// <summary>
        /// Setting it only passes the base point down to every segment; the drawing is not rebuilt
        /// until UpdateFigure runs.
        /// </summary>
        internal Location ShapeBasePoint
        {
            get { return this.shapeBasePoint; }
            set 
            {
                this.shapeBasePoint = value;
                this.OnShapeBasePointChanged();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a Boolean value that indicates whether the figure is closed.
        /// </summary>
        public bool IsClosed
        {
            get { return (bool)this.GetValue(IsClosedProperty); }
            set { this.SetValue(IsClosedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this figure is filled.
        /// </summary>
        public bool IsFilled
        {
            get { return (bool)this.GetValue(IsFilledProperty); }
            set { this.SetValue(IsFilledProperty, value); }
        }

        /// <summary>
        /// Gets the collection of MapPathSegment objects that define the geometry of the figure.
        /// </summary>
        public MapPathSegmentCollection Segments
        {
            get { return (MapPathSegmentCollection)this.GetValue(SegmentsProperty); }
        }

        /// <summary>
        /// Gets or sets the starting point of the MapPathFigure.
        /// </summary>
        public Location StartPoint
        {
            get { return (Location)this.GetValue(StartPointProperty); }
            set { this.SetValue(StartPointProperty, value); }
        }

        #endregion
        
        #region EventHandlers

        /// <summary>
        /// Raised by every assignment to Northwest or GeoSize, so one UpdateLocation call raises it
        /// twice.
        /// </summary>
        internal event EventHandler FigureBoundsChanged;

        #endregion

        #region Cached private members

        private WeakReference mapControl;
        private WeakReference mapCanvas;
        private System.Windows.Media.PathFigure pathFigure = new System.Windows.Media.PathFigure();
        private Location shapeBasePoint = Location.Empty;
        private Location northwest = Location.Empty;
        private Size geoSize = Size.Empty;
        #endregion

        /// <summary>
        /// Handlers are detached before the collection is cleared, so Clear does not reach
        /// SegmentsCollectionChanged and trigger a rebuild.
        /// </summary>
        internal void ReleaseFigure()
        {
            this.Segments.CollectionChanged -= this.SegmentsCollectionChanged;
            foreach (MapPathSegment segment in this.Segments)
            {
                segment.SegmentBoundsChanged -= this.SegmentBoundsChanged;
            }
            this.Segments.Clear();
            this.PathFigure.Segments.Clear();   
        }

        internal void ShiftFromBase(Location shift)
        {
            foreach (MapPathSegment segment in this.Segments)
            {                
                segment.ShiftFromBase(shift);
            }
            // Segments are moved first because assigning StartPoint runs OnFigureChanged, which
            // must see the shifted segments. Example: a start of (10, 20) shifted by (1, -2)
            // becomes (11, 18).
            this.StartPoint = new Location(this.StartPoint.Latitude + shift.Latitude, this.StartPoint.Longitude + shift.Longitude);
        }

        /// <summary>
        /// The bounding box is built from the start point and each segment's Northwest and GeoSize,
        /// and the south-east corner is tracked in size as a Location. Example: start (10, 20) and
        /// one segment with northwest (11, 19) and GeoSize 5 by 3 give northwest (11, 19) and
        /// south-east (8, 24), so GeoSize becomes 5 by 3.
        /// </summary>
        internal void UpdateLocation()
        {
            Location location = this.StartPoint;
            Location start = this.StartPoint;
            Location size = Location.Empty;

            foreach (MapPathSegment segment in this.Segments)
            {
                // The handler is detached while the segment is recalculated, so any
                // SegmentBoundsChanged raised in between does not re-enter this method; it is
                // attached again right after.
                segment.SegmentBoundsChanged -= this.SegmentBoundsChanged;

                segment.StartPoint = start;
                segment.CalculateNorthwest(start);
                segment.CalculateGeoSize(start);
                segment.SegmentBoundsChanged += this.SegmentBoundsChanged;

                Location northwest = segment.Northwest;
                if (!northwest.IsEmpty)
                {
                    if (location.IsEmpty)
                    {
                        location = segment.Northwest;
                    }
                    else
                    {
                        location = new Location(System.Math.Max(location.Latitude, segment.Northwest.Latitude), System.Math.Min(location.Longitude, segment.Northwest.Longitude));
                    }

                    Size geoSize = segment.GeoSize;
                    if (!geoSize.IsEmpty)
                    {
                        if (size.IsEmpty)
                        {
                            Location segmentStartPoint = segment.Northwest;
                            size = new Location(segmentStartPoint.Latitude - segment.GeoSize.Height, segment.Northwest.Longitude + segment.GeoSize.Width);
                        }
                        else
                        {
                            Location segmentStartPoint = segment.Northwest;
                            Location end = new Location(segmentStartPoint.Latitude - segment.GeoSize.Height, segment.Northwest.Longitude + segment.GeoSize.Width);
                            size = new Location(System.Math.Min(size.Latitude, end.Latitude),
                                System.Math.Max(size.Longitude, end.Longitude));
                        }
                    }
                }               
                // Each segment starts where the previous one ends, so the order in Segments
                // matters.
                start = segment.EndPoint;
            }

            this.Northwest = location;
            // Without a south-east corner, because no segment gave a GeoSize, the size is Empty
            // rather than zero.
            if (!this.Northwest.IsEmpty && !size.IsEmpty)
            {
                this.GeoSize = new Size(System.Math.Abs(this.Northwest.Longitude - size.Longitude), System.Math.Abs(this.Northwest.Latitude - size.Latitude));                
            }
            else
            {
                this.GeoSize = Size.Empty;
            }
        }

        /// <summary>
        /// Nothing is drawn until a map control is attached. Points are converted to pixels and
        /// made relative to the pixel position of ShapeBasePoint. Example: a base at (100, 50) and
        /// a start at (130, 80) give a WPF start point of (30, 30).
        /// </summary>
        internal void UpdateFigure()
        {
            if (this.MapControl != null)
            {
                this.PathFigure.IsClosed = this.IsClosed;
                this.PathFigure.IsFilled = this.IsFilled;      
                
                Point shift = new Point(0, 0);
                if (!this.ShapeBasePoint.IsEmpty)
                {
                    shift = this.MapCanvas.GetPoint(this.ShapeBasePoint);
                }

                this.PathFigure.Segments.Clear();
                Point point = this.MapCanvas.GetPoint(this.StartPoint);
                point = new Point(point.X - shift.X, point.Y - shift.Y);
                this.PathFigure.StartPoint = point;

                foreach (MapPathSegment pathSegment in this.Segments)
                {
                    // Segments receive the canvas and map before UpdateSegment, which uses them to
                    // convert their locations to pixels.
                    pathSegment.MapCanvas = this.MapCanvas;
                    pathSegment.MapControl = this.MapControl;
                    pathSegment.UpdateSegment();
                    this.PathFigure.Segments.Add(pathSegment.PathSegment);
                }
            }
        }

        private static void IsClosedPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigure pathFigure = source as MapPathFigure;
            // Copied straight to the WPF figure only when a map is attached; otherwise
            // UpdateFigure copies it the next time it runs.
            if (pathFigure != null && pathFigure.MapControl != null)
            {
                pathFigure.PathFigure.IsClosed = pathFigure.IsClosed;
            }
        }

        private static void IsFilledePropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigure pathFigure = source as MapPathFigure;
            // Same rule as IsClosed: applied now only when a map is attached, otherwise on the
            // next UpdateFigure.
            if (pathFigure != null && pathFigure.MapControl != null)
            {
                pathFigure.PathFigure.IsFilled = pathFigure.IsFilled;
            }
        }

        /// <summary>
        /// Used for StartPoint and, through SegmentsChangedHandler, for a replaced Segments
        /// collection; both need the bounds and the drawing recalculated.
        /// </summary>
        private static void PropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigure pathFigure = source as MapPathFigure;
            if (pathFigure != null)
            {
                pathFigure.OnFigureChanged();
            }
        }

        private static void SegmentsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathFigure pathFigure = source as MapPathFigure;
            if (pathFigure != null)
            {
                // Moves the CollectionChanged subscription from the old collection to the new one,
                // so edits to a replaced collection no longer rebuild this figure.
                MapPathSegmentCollection oldCollection = eventArgs.OldValue as MapPathSegmentCollection;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= pathFigure.SegmentsCollectionChanged;
                }
                MapPathSegmentCollection newCollection = eventArgs.NewValue as MapPathSegmentCollection;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += pathFigure.SegmentsCollectionChanged;
                }
                PropertyChangedHandler(source, eventArgs);
            }
        }

        /// <summary>
        /// Bounds come first, then drawing; UpdateFigure returns at once when no map control is
        /// attached.
        /// </summary>
        private void OnFigureChanged()
        {
            this.UpdateLocation();
            this.UpdateFigure();
        }

        private void OnShapeBasePointChanged()
        {
            foreach (MapPathSegment pathSegment in this.Segments)
            {
                pathSegment.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        private void RaiseFigureBoundsChanged()
        {
            if (this.FigureBoundsChanged != null)
            {
                this.FigureBoundsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Added segments get the bounds handler and removed ones lose it; then the whole figure is
        /// recalculated and redrawn.
        /// </summary>
        private void SegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    MapPathSegment oldPathSegment = oldItem as MapPathSegment;
                    if (oldPathSegment != null)
                    {
                        oldPathSegment.SegmentBoundsChanged -= this.SegmentBoundsChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    MapPathSegment newPathSegment = newItem as MapPathSegment;
                    if (newPathSegment != null)
                    {
                        newPathSegment.SegmentBoundsChanged += this.SegmentBoundsChanged;
                    }
                }
            }

            this.OnFigureChanged();
        }

        /// <summary>
        /// A change in a segment's bounds only needs the bounds recalculated; the WPF figure is not
        /// rebuilt here.
        /// </summary>
        private void SegmentBoundsChanged(object sender, EventArgs e)
        {
            this.UpdateLocation();
        }    
    }
}
