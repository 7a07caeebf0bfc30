/*
 * Builds a map geometry from a collection of map figures and mirrors it into a WPF PathGeometry.
 * Adding or removing figures hooks their FigureBoundsChanged event and calls OnGeometryChanged.
 * UpdateLocation merges each figure's bounds into the geometry's Northwest and GeoSize. With a map
 * attached, UpdateGeometry hands the canvas and map to every figure, rebuilds each one and
 * collects the resulting WPF figures. The shape base point and coordinate shifts are passed down
 * to the figures in the same way.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a geometry consisting of any number of arcs, curves, lines, polygon, polyline, or polybezier objects.    
    /// </summary>
    [System.Windows.Markup.ContentProperty("Figures")]
    public class MapPathGeometry : MapGeometry
    {       
        #region DependencyProperties
        
        /// <summary>
        /// Identifies the Figures dependency property.
        /// </summary>
        public static readonly DependencyProperty FiguresProperty =
            DependencyProperty.Register("Figures", typeof(MapPathFigureCollection), typeof(MapPathGeometry),
            new PropertyMetadata(null, FiguresChangedHandler));

        /// <summary>
        /// Identifies the FillRule dependency property.
        /// </summary>
        public static readonly DependencyProperty FillRuleProperty =
            DependencyProperty.Register("FillRule", typeof(System.Windows.Media.FillRule), typeof(MapPathGeometry),
            new PropertyMetadata(FillRuleChangedHandler));

        #endregion

        /// <summary>
        /// Initializes a new instance of the MapPathGeometry class.
        /// </summary>
        public MapPathGeometry()
        {
            // The WPF geometry is created once here; Dispose, UpdateGeometry and
            // FillRuleChangedHandler reach it by casting Geometry to PathGeometry.
            this.Geometry = new System.Windows.Media.PathGeometry();
            this.SetValue(FiguresProperty, new MapPathFigureCollection());
            // Subscribes to the initial collection, so figures added later have their bounds
            // events hooked and trigger OnGeometryChanged.
            this.Figures.CollectionChanged += this.FiguresCollectionChanged;
        }

        #region Public Properties

        /// <summary>
        /// Gets the collection of MapPathFigure objects that make up the outline of the geometry and its filling.
        /// </summary>
        public MapPathFigureCollection Figures
        {
            get { return (MapPathFigureCollection)this.GetValue(FiguresProperty); }
        }

        /// <summary>
        /// Gets or sets a value that specifies how the intersecting areas of the geometry are filled.
        /// </summary>
        public FillRule FillRule
        {
            get { return (FillRule)this.GetValue(FillRuleProperty); }
            set { this.SetValue(FillRuleProperty, value); }
        }

        #endregion
        
        /// <summary>
        /// The collection handler is detached first, so the final Clear does not reach
        /// FiguresCollectionChanged. Each figure is then unhooked and released, which empties its
        /// own segments, before the WPF figures and the figure list are cleared.
        /// </summary>
        internal override void Dispose()
        {
            this.Figures.CollectionChanged -= this.FiguresCollectionChanged;            
            foreach (MapPathFigure pathFigure in this.Figures)
            {
                pathFigure.FigureBoundsChanged -= this.FigureBoundsChanged;
                pathFigure.ReleaseFigure(); 
            }

            System.Windows.Media.PathGeometry pathGeometry = this.Geometry as System.Windows.Media.PathGeometry;
            if (pathGeometry != null)
            {
                pathGeometry.Figures.Clear();
            }

            this.Figures.Clear();
        }

        internal override void ShiftFromBase(Location shift)
        {
            foreach (MapPathFigure pathFigure in this.Figures)
            {
                pathFigure.ShiftFromBase(shift);
            }

            // Each figure recalculates and redraws itself when its start point moves;
            // OnGeometryChanged then runs once for the whole geometry.
            this.OnGeometryChanged();
        }

        /// <summary>
        /// Unions the figures' bounding boxes, tracking the south-east corner in size; an empty
        /// collection leaves both Northwest and GeoSize Empty. Example: figure A at northwest (10,
        /// 20) with GeoSize 5 by 3 ends at (7, 25), and figure B at (12, 22) with GeoSize 4 by 8
        /// ends at (4, 26). The result is northwest (12, 20), south-east (4, 26) and GeoSize 6 by
        /// 8.
        /// </summary>
        internal override void UpdateLocation()
        {
            // Geometry bounds calculations.
            Location northwest = Location.Empty;
            Location size = Location.Empty;
            foreach (MapPathFigure pathFigure in this.Figures)
            {
                // Precalculate figure northwest.
                pathFigure.FigureBoundsChanged -= this.FigureBoundsChanged;
                // The figure's bounds event is unhooked around its recalculation, so
                // FigureBoundsChanged raised by it does not re-enter this method in the middle of
                // the loop.
                pathFigure.UpdateLocation();
                pathFigure.FigureBoundsChanged += this.FigureBoundsChanged;

                Location figureNorthwest = pathFigure.Northwest;
                if (!figureNorthwest.IsEmpty)
                {
                    if (northwest.IsEmpty)
                    {
                        northwest = pathFigure.Northwest;
                    }
                    else
                    {
                        northwest = new Location(System.Math.Max(northwest.Latitude, pathFigure.Northwest.Latitude), System.Math.Min(northwest.Longitude, pathFigure.Northwest.Longitude));
                    }

                    Size figureSize = pathFigure.GeoSize;
                    if (!figureSize.IsEmpty)
                    {
                        if (size.IsEmpty)
                        {
                            Location figrueStartPoint = pathFigure.Northwest;
                            size = new Location(figrueStartPoint.Latitude - pathFigure.GeoSize.Height, pathFigure.Northwest.Longitude + pathFigure.GeoSize.Width);
                        }
                        else
                        {
                            Location figrueStartPoint = pathFigure.Northwest;
                            Location end = new Location(figrueStartPoint.Latitude - pathFigure.GeoSize.Height, pathFigure.Northwest.Longitude + pathFigure.GeoSize.Width);
                            size = new Location(System.Math.Min(size.Latitude, end.Latitude), System.Math.Max(size.Longitude, end.Longitude));
                        }
                    }
                }
            }

            this.Northwest = northwest;
            // Without any figure GeoSize, the geometry size is Empty, not zero.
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
        /// Does nothing until a map control is attached. The WPF figure list is cleared and
        /// refilled in the order of Figures, and each figure first receives the canvas and map so
        /// that UpdateFigure can convert locations to pixels.
        /// </summary>
        internal override void UpdateGeometry()
        {
            if (this.MapControl != null)
            {
                System.Windows.Media.PathGeometry pathGeometry = this.Geometry as System.Windows.Media.PathGeometry;               
                if (pathGeometry != null)
                {
                    pathGeometry.Figures.Clear();
                    foreach (MapPathFigure pathFigure in this.Figures)
                    {
                        pathFigure.MapCanvas = this.MapCanvas;
                        pathFigure.MapControl = this.MapControl;
                        pathFigure.UpdateFigure();
                        pathGeometry.Figures.Add(pathFigure.PathFigure);
                    }
                }
            }
        }

        #region Overrides of EventHandlers

        /// <summary>
        /// Only passes the base point to each figure, which in turn hands it to its segments;
        /// nothing is redrawn here.
        /// </summary>
        protected override void OnShapeBasePointChanged()
        {
            foreach (MapPathFigure pathFigure in this.Figures)
            {
                pathFigure.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        #endregion

        private static void FiguresChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathGeometry pathGeometry = source as MapPathGeometry;
            if (pathGeometry != null)
            {
                MapPathSegmentCollection oldCollection = eventArgs.OldValue as MapPathSegmentCollection;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= pathGeometry.FiguresCollectionChanged;
                }
                MapPathSegmentCollection newCollection = eventArgs.NewValue as MapPathSegmentCollection;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += pathGeometry.FiguresCollectionChanged;
                }
                // Runs the shared MapGeometry property-change handling for a replaced Figures
                // collection.
                MapGeometry.PropertyChangedHandler(source, eventArgs);
            }
        }

        /// <summary>
        /// Applied to the WPF geometry immediately, whether or not a map is attached, since it
        /// needs no coordinate conversion.
        /// </summary>
        private static void FillRuleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathGeometry mapPathGeometry = source as MapPathGeometry;
            if (mapPathGeometry != null)
            {
                System.Windows.Media.PathGeometry pathGeometry = mapPathGeometry.Geometry as System.Windows.Media.PathGeometry;
                if (pathGeometry != null)
                {
                    pathGeometry.FillRule = (System.Windows.Media.FillRule)eventArgs.NewValue;
                }
            }
        }

        /// <summary>
        /// Added figures get the bounds handler and removed ones lose it; then OnGeometryChanged
        /// runs for the whole geometry.
        /// </summary>
        private void FiguresCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    MapPathFigure oldPathFigure = oldItem as MapPathFigure;
                    if (oldPathFigure != null)
                    {
                        oldPathFigure.FigureBoundsChanged -= this.FigureBoundsChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    MapPathFigure newPathFigure = newItem as MapPathFigure;
                    if (newPathFigure != null)
                    {
                        newPathFigure.FigureBoundsChanged += this.FigureBoundsChanged;
                    }
                }
            }

            this.OnGeometryChanged();
        }

        /// <summary>
        /// A change in a figure's bounds only triggers a bounds recalculation of the whole
        /// geometry, not a redraw.
        /// </summary>
        private void FigureBoundsChanged(object sender, EventArgs e)
        {
            this.UpdateLocation();
        }
    }
}
