/*
 * Describes a path geometry made of several figures, combined using a fill rule. It forwards
 * projection, shifting and base point changes to each figure. It merges the figures' bounds into
 * its own Northwest and GeoSize the same way each figure merges its segments. GetScreenGeometry
 * concatenates each figure's markup after a fill-rule prefix. A figure raising FigureBoundsChanged
 * triggers RefreshGeoBounds, and collection changes and FillRule changes go through
 * OnGeometryChanged.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a complex shape that can be composed of arcs, curves, ellipses, lines, and rectangles. 
    /// </summary>
    public class PathGeometryData : GeometryData
    {
        private PathFigureDataCollection figures;
        private FillRule fillRule;

        /// <summary>
        /// Initializes a new instance of the PathGeometryData class.
        /// </summary>
        public PathGeometryData()
        {
            // EvenOdd is the starting rule and is written as the "F0" prefix.
            this.fillRule = FillRule.EvenOdd;
            this.figures = new PathFigureDataCollection();
            this.Figures.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.FiguresCollectionChanged);
        }

        /// <summary>
        /// Gets the collection of PathFigureData objects that comprise the geometry.
        /// </summary>
        public PathFigureDataCollection Figures
        {
            get
            {
                return this.figures;
            }
        }

        /// <summary>
        /// Gets and sets a value that specifies how the intersecting areas of PathFigureData objects contained in this PathGeometryData are combined to form this MapShape's geometry.       
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return this.fillRule;
            }
            set
            {
                this.fillRule = value;
                this.OnGeometryChanged();
                this.OnPropertyChanged("FillRule");
            }
        }

        internal override void Dispose()
        {
            // The collection handler is removed before Clear so clearing raises no geometry
            // change. Each figure is detached from this geometry and told to release its own
            // segments.
            this.Figures.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.FiguresCollectionChanged);
            foreach (PathFigureData figure in this.Figures)
            {
                figure.FigureBoundsChanged -= new EventHandler(this.FigureBoundsChanged);
                figure.ReleaseFigure();
            }
            this.Figures.Clear();
        }

        internal override void ShiftFromBase(Location shift)
        {
            foreach (PathFigureData figure in this.Figures)
            {
                figure.ShiftFromBase(shift);
            }

            // Figures update their own bounds as their start points move, so only one
            // geometry-level change is raised after all of them have shifted.
            this.OnGeometryChanged();
        }
       
        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            foreach (PathFigureData figure in this.Figures)
            {
                figure.CalculateLogicalCoordinates(spatialReference);
            }
        }

        internal override string GetScreenGeometry(LogicalToScreenParameters logicalToScreenParameters, Point basePoint)
        {
            var geometryBuilder = new StringBuilder();
            // "F0" selects EvenOdd and "F1" selects Nonzero in path markup; each figure is
            // followed by a space, giving for example "F0 M0,0L10,0z ".
            geometryBuilder.AppendFormat("F{0} ", (this.FillRule == FillRule.EvenOdd ? "0" : "1"));
            foreach (PathFigureData figure in this.Figures)
            {
                figure.BuildScreenGeometry(geometryBuilder, logicalToScreenParameters, basePoint);
                geometryBuilder.Append(" ");
            }
            return geometryBuilder.ToString();
        }

        internal override void UpdateGeoBounds()
        {
            Location northWest = Location.Empty;
            Location southEast = Location.Empty;

            foreach (PathFigureData figure in this.Figures)
            {
                // Detaching around the figure's own update keeps the FigureBoundsChanged it raises
                // from calling back into RefreshGeoBounds while this merge is in progress.
                figure.FigureBoundsChanged -= new EventHandler(this.FigureBoundsChanged);
                figure.UpdateGeoBounds();
                figure.FigureBoundsChanged += new EventHandler(this.FigureBoundsChanged);

                Location nw = figure.Northwest;              
                if (!nw.IsEmpty)
                {
                    if (northWest.IsEmpty)
                    {
                        northWest = figure.Northwest;
                    }
                    else
                    {
                        // Same merge as for segments: largest latitude and smallest longitude for
                        // the northwest corner, smallest latitude and largest longitude for the
                        // southeast corner.
                        northWest = new Location(Math.Max(northWest.Latitude, figure.Northwest.Latitude), Math.Min(northWest.Longitude, figure.Northwest.Longitude));
                    }            

                    Size figGeoSize = figure.GeoSize;
                    if (!figGeoSize.IsEmpty)
                    {
                        if (southEast.IsEmpty)
                        {
                            southEast = new Location(figure.Northwest.Latitude - figure.GeoSize.Height, figure.Northwest.Longitude + figure.GeoSize.Width);
                        }
                        else
                        {
                            Location currentSE = new Location(figure.Northwest.Latitude - figure.GeoSize.Height, figure.Northwest.Longitude + figure.GeoSize.Width);
                            southEast = new Location(Math.Min(southEast.Latitude, currentSE.Latitude), Math.Max(southEast.Longitude, currentSE.Longitude));
                        }
                    }
                }
            }
            
            this.Northwest = northWest;
            // The flag is set before GeoSize is assigned, so it is already in place for whatever
            // that assignment triggers.
            this.ForceGeometryBoundsChanged = true;
            if (!this.Northwest.IsEmpty && !southEast.IsEmpty)
            {
                // When no figure has a sized extent, the geometry has a Northwest but an empty
                // GeoSize.
                this.GeoSize = new Size(Math.Abs(this.Northwest.Longitude - southEast.Longitude), Math.Abs(this.Northwest.Latitude - southEast.Latitude));
            }
            else
            {
                this.GeoSize = Size.Empty;
            }
        }

        protected override void OnShapeBasePointChanged()
        {
            foreach (PathFigureData figure in this.Figures)
            {
                figure.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        private void FiguresCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            PathFigureData figure;
            if (e.OldItems != null)
            {
                foreach (object oldFigure in e.OldItems)
                {
                    figure = oldFigure as PathFigureData;
                    if (figure != null)
                    {
                        figure.FigureBoundsChanged -= new EventHandler(this.FigureBoundsChanged);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object newFigure in e.NewItems)
                {
                    figure = newFigure as PathFigureData;
                    if (figure != null)
                    {
                        // Newly added figures are hooked here, and UpdateGeoBounds re-hooks every
                        // figure each time it runs.
                        figure.FigureBoundsChanged += new EventHandler(this.FigureBoundsChanged);
                    }
                }
            }

            this.OnGeometryChanged();
        }

        private void FigureBoundsChanged(object sender, EventArgs e)
        {
            this.RefreshGeoBounds();
        }
    }
}
