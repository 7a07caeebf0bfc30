/*
 * Models one figure of a map path: a geographic start point followed by a chain of segments, with
 * an optional closing command. UpdateGeoBounds gives each segment the previous segment's end point
 * as its start point. It also merges the segments' northwest corners and sizes into the figure's
 * own bounds and raises FigureBoundsChanged through the GeoSize setter. Changing StartPoint,
 * editing the Segments collection or a segment reporting new bounds all recompute the bounds. The
 * recomputation is skipped between BeginInit and EndInit. Before BuildScreenGeometry,
 * CalculateLogicalCoordinates must project the start point and every segment.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines a section of a path geometry.
    /// </summary>
    public class PathFigureData : INotifyPropertyChanged
    {
        private bool isClosed;
        private bool isFilled;
        private PathSegmentDataCollection segments;
        private Location startPoint;

        private Point logicalStartPoint;       
        /// <summary>
        /// Pushed down to every segment whenever it is set; it plays no part in the figure's own
        /// bounds.
        /// </summary>
        private Location shapeBasePoint = Location.Empty;

        private Location northwest = Location.Empty; 
        private Size geoSize = Size.Empty;
                
        /// <summary>
        /// Initializes a new instance of the PathFigureData.class.
        /// </summary>
        public PathFigureData()
        {
            this.isFilled = true;
            this.segments = new PathSegmentDataCollection();
            // The collection handler recomputes the bounds after each add, remove or replace.
            // UpdateGeoBounds also re-subscribes every segment, keeping one SegmentBoundsChanged
            // handler per segment.
            this.segments.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SegmentsCollectionChanged);
        }

        /// <summary>
        /// Occurs when the specific property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        #region Internal Events

        internal event EventHandler FigureBoundsChanged;

        #endregion
        
        /// <summary>
        /// Gets and sets  whether the shape connects back to the starting point.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return this.isClosed;
            }
            set
            {
                if (this.isClosed != value)
                {
                    this.isClosed = value;
                    this.OnPropertyChanged("IsClosed");
                }
            }
        }

        /// <summary>
        /// Gets and sets whether this path figure has a fill.
        /// </summary>
        public bool IsFilled
        {
            get
            {
                return this.isFilled;
            }
            set
            {
                if (this.isFilled != value)
                {
                    this.isFilled = value;
                    this.OnPropertyChanged("IsFilled");
                }
            }
        }

        /// <summary>
        /// Gets the collection of PathSegmentData objects that comprise the shape of the path figure.
        /// </summary>
        public PathSegmentDataCollection Segments
        {
            get
            {
                return this.segments;
            }
        }

        /// <summary>
        /// Gets and sets  the location of this path figure's start point.
        /// </summary>
        public Location StartPoint
        {
            get
            {
                return this.startPoint;
            }
            set
            {
                this.startPoint = value;
                // Bounds are recomputed before PropertyChanged is raised, so listeners see the
                // updated Northwest and GeoSize.
                this.OnFigureChanged();
                this.OnPropertyChanged("StartPoint");
            }
        }             

        internal Size GeoSize
        {
            get
            {
                return this.geoSize;
            }
            set
            {
                this.geoSize = value;
                // Only GeoSize raises FigureBoundsChanged, so Northwest has to be assigned first
                // for handlers to read a consistent pair.
                this.RaiseFigureBoundsChanged();
            }
        }

        internal Location Northwest
        {
            get
            {
                return this.northwest;
            }
            set
            {
                this.northwest = value;
            }
        }

        internal Location ShapeBasePoint
        {
            get
            {
                return this.shapeBasePoint;
            }
            set
            {
                this.shapeBasePoint = value;
                this.OnShapeBasePointChanged();
            }
        }

        /// <summary>
        /// Gets whether the user started to define the path figure.
        /// </summary>
        protected bool InitStarted { get; private set; }

        /// <summary>
        /// Notify the path figure the user started to define it.
        /// </summary>
        public void BeginInit()
        {
            this.InitStarted = true;
        }

        /// <summary>
        /// Notify the path figure the user completed its definition.
        /// </summary>
        public void EndInit()
        {
            // The flag is cleared before the recomputation, because UpdateGeoBounds does nothing
            // while InitStarted is true.
            this.InitStarted = false;
            this.UpdateGeoBounds();
        }

        internal void ReleaseFigure()
        {
            // Removes the collection handler before Clear, so clearing does not trigger a bounds
            // update, and detaches each segment's bounds handler so released segments no longer
            // call back into this figure.
            this.Segments.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.SegmentsCollectionChanged);
            foreach (PathSegmentData segment in this.Segments)
            {
                segment.SegmentBoundsChanged -= new EventHandler(this.SegmentBoundsChanged);
            }
            this.Segments.Clear();
        }

        internal void ShiftFromBase(Location shift)
        {
            foreach (PathSegmentData segment in this.Segments)
            {
                segment.ShiftFromBase(shift);
            }

            // The segments are shifted first, because the StartPoint setter runs UpdateGeoBounds,
            // which passes the shifted segment endpoints along the chain.
            this.StartPoint = new Location(this.StartPoint.Latitude + shift.Latitude, this.StartPoint.Longitude + shift.Longitude);
        }

        internal void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            this.logicalStartPoint = spatialReference.GeographicToLogical(this.StartPoint);            
            foreach (PathSegmentData segment in this.Segments)
            {
                segment.CalculateLogicalCoordinates(spatialReference);
            }
        }

        internal void BuildScreenGeometry(StringBuilder builder, LogicalToScreenParameters logicalToScreenParameters, Point basePoint)
        {
            // Path markup has no unfilled figure, so a figure with IsFilled false is written like
            // any other and its outline is still drawn.
            {
                Point screenPoint = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalStartPoint); 
                // The start point is made relative to the base point, so the markup is local to
                // the shape; each segment receives basePoint and is expected to do the same
                // offset.
                screenPoint = new Point(screenPoint.X - basePoint.X, screenPoint.Y - basePoint.Y);

                builder.Append("M");
                builder.Append(screenPoint.ToString(CultureInfo.InvariantCulture));
                foreach (PathSegmentData segment in this.Segments)
                {
                    segment.BuildScreenGeometry(builder, logicalToScreenParameters, basePoint);
                }

                // A closed figure ends with "z", which draws a line back to the start point.
                if (this.IsClosed)
                {
                    builder.Append("z");
                }
            }         
        }

        internal void UpdateGeoBounds()
        {
            if (!this.InitStarted)
            {
                // The start point seeds the northwest corner but not the southeast one, so a
                // figure with no sized segments ends up with an empty GeoSize.
                Location northWest = this.StartPoint;
                Location southEast = Location.Empty;

                Location prevEndPoint = this.StartPoint;
                foreach (PathSegmentData segment in this.Segments)
                {
                    // The handler is detached while StartPoint is assigned, so that any
                    // SegmentBoundsChanged raised by the assignment does not re-enter this method.
                    segment.SegmentBoundsChanged -= new EventHandler(this.SegmentBoundsChanged);
                    segment.StartPoint = prevEndPoint;
                    segment.SegmentBoundsChanged += new EventHandler(this.SegmentBoundsChanged);

                    Location nw = segment.Northwest;
                    if (!nw.IsEmpty)
                    {
                        if (northWest.IsEmpty)
                        {
                            northWest = segment.Northwest;
                        }
                        else
                        {
                            // Northwest takes the largest latitude and the smallest longitude
                            // seen. For a start point of (10,20) and a segment northwest of
                            // (12,18), the result is (12,18).
                            northWest = new Location(Math.Max(northWest.Latitude, segment.Northwest.Latitude), Math.Min(northWest.Longitude, segment.Northwest.Longitude));
                        }                        
                        
                        Size segGeoSize = segment.GeoSize;
                        if (!segGeoSize.IsEmpty)
                        {
                            if (southEast.IsEmpty)
                            {
                                // The southeast corner is the segment's northwest corner moved
                                // down by its height and right by its width; (12,18) with a size
                                // of 5 wide and 4 high gives (8,23), and later segments keep the
                                // smallest latitude and the largest longitude.
                                southEast = new Location(segment.Northwest.Latitude - segment.GeoSize.Height, segment.Northwest.Longitude + segment.GeoSize.Width);
                            }
                            else
                            {
                                Location currentSE = new Location(segment.Northwest.Latitude - segment.GeoSize.Height, segment.Northwest.Longitude + segment.GeoSize.Width);
                                southEast = new Location(Math.Min(southEast.Latitude, currentSE.Latitude), Math.Max(southEast.Longitude, currentSE.Longitude));
                            }
                        }
                    }

                    prevEndPoint = segment.EndPoint;
                }

                this.Northwest = northWest;
                if (!northWest.IsEmpty && !southEast.IsEmpty)
                {
                    // Continuing the example, northwest (12,18) and southeast (8,23) give a
                    // GeoSize of 5 wide and 4 high.
                    this.GeoSize = new Size(Math.Abs(northWest.Longitude - southEast.Longitude), Math.Abs(northWest.Latitude - southEast.Latitude));
                }
                else
                {
                    this.GeoSize = Size.Empty;
                }
            }
        }

        private void OnFigureChanged()
        {
            this.UpdateGeoBounds();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnShapeBasePointChanged()
        {
            foreach (PathSegmentData segment in this.Segments)
            {
                segment.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        private void RaiseFigureBoundsChanged()
        {
            if (this.FigureBoundsChanged != null)
            {
                this.FigureBoundsChanged(this, EventArgs.Empty);
            }
        }

        private void SegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MapPathSegment segment;
            if (e.OldItems != null)
            {
                foreach (object oldSegment in e.OldItems)
                {
                    segment = oldSegment as MapPathSegment;
                    if (segment != null)
                    {
                        segment.SegmentBoundsChanged -= new EventHandler(this.SegmentBoundsChanged);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object newSegment in e.NewItems)
                {
                    segment = newSegment as MapPathSegment;
                    if (segment != null)
                    {
                        segment.SegmentBoundsChanged += new EventHandler(this.SegmentBoundsChanged);
                    }
                }
            }

            // Segments that are not MapPathSegment instances are not subscribed here, but
            // UpdateGeoBounds, reached through OnFigureChanged, subscribes every segment.
            this.OnFigureChanged();
        }

        private void SegmentBoundsChanged(object sender, EventArgs e)
        {
            this.UpdateGeoBounds();
        }
    }
}
