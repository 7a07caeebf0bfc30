/*
 * Turns a list of geographic locations into a map shape. The Points and FillRule setters call
 * UpdateShape. UpdateGeoBounds derives the bounding size and the north-west anchor from the
 * points. CalculateLogicalCoordinates projects each point through the SpatialReference into
 * logicalPoints, and GetScreenGeometry turns those into a path markup string offset from the
 * shape's base pixel point. GetScreenGeometry reads only logicalPoints, so it returns an empty
 * string until CalculateLogicalCoordinates has run with a SpatialReference set. PolygonData reuses
 * all of this and only gets a closing z added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A <see cref="MapShapeData"/> that represents a Polyline.
    /// </summary>
    public class PolylineData : MapShapeData
    {
        #region Fields

        /// <summary>
        /// Starts at the enum default, EvenOdd, which GetScreenGeometry writes as F0.
        /// </summary>
        private FillRule fillRule;
        private LocationCollection points;
        /// <summary>
        /// Projected copies of Points, rebuilt in full by CalculateLogicalCoordinates; it stays
        /// null until that method first runs with a SpatialReference.
        /// </summary>
        private List<Point> logicalPoints;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="FillRule"/> for the Polygon. By default <see cref="FillRule.EvenOdd"/>.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return this.fillRule;
            }
            set
            {
                // An equal value returns early, so no shape rebuild or PropertyChanged happens.
                if (this.fillRule != value)
                {
                    this.fillRule = value;
                    this.UpdateShape();
                    this.OnPropertyChanged("FillRule");
                }
            }
        }

        /// <summary>
        /// Gets or sets the locations as <see cref="LocationCollection"/> used to generate the visualization geometry.
        /// </summary>
        public LocationCollection Points
        {
            get
            {
                return this.points;
            }
            set
            {
                if (this.points != value)
                {
                    // Detaches from the old collection so its later edits no longer rebuild this
                    // shape; the new one is hooked so that adding or removing locations in place
                    // does.
                    if (this.points != null)
                    {
                        this.points.CollectionChanged -= this.PointsCollectionChanged;
                    }

                    this.points = value;

                    if (this.points != null)
                    {
                        this.points.CollectionChanged += this.PointsCollectionChanged;
                    }
                    this.UpdateShape();
                    this.OnPropertyChanged("Points");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Calculates visualization logical coordinates based on location.
        /// </summary>
        protected override void CalculateLogicalCoordinates()
        {
            if (this.SpatialReference != null)
            {
                base.CalculateLogicalCoordinates();

                // A new list is built each time, so a shorter Points collection leaves no stale
                // entries; null Points gives an empty list and thus an empty geometry.
                this.logicalPoints = new List<Point>();

                if (this.Points != null)
                {
                    foreach (var location in this.Points)
                    {
                        var point = this.SpatialReference.GeographicToLogical(location);
                        this.logicalPoints.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the GeoBounds.
        /// </summary>
        protected override void UpdateGeoBounds()
        {
            if (this.Points != null && this.Points.Count > 0)
            {
                Location max = Location.Empty;
                Location min = Location.Empty;
                Location northwest = Location.Empty;

                // One pass tracks three corners despite the names: max holds (highest latitude,
                // lowest longitude), min holds (highest latitude, highest longitude) and northwest
                // holds (lowest latitude, lowest longitude). For points (10, 20) and (30, 5) they
                // end as (30, 5), (30, 20) and (10, 5).
                foreach (Location item in this.Points)
                {
                    if (max.IsEmpty)
                    {
                        max = item;
                    }
                    else
                    {
                        ////north | west
                        max = new Location(Math.Max(max.Latitude, item.Latitude), Math.Min(max.Longitude, item.Longitude));
                    }

                    if (min.IsEmpty)
                    {
                        min = item;
                    }
                    else
                    {
                        ////north | east
                        min.Latitude = Math.Max(min.Latitude, item.Latitude);
                        min.Longitude = Math.Max(min.Longitude, item.Longitude);
                    }

                    if (northwest.IsEmpty)
                    {
                        northwest = item;
                    }
                    else
                    {
                        ////south | west
                        northwest.Latitude = Math.Min(northwest.Latitude, item.Latitude);
                        northwest.Longitude = Math.Min(northwest.Longitude, item.Longitude);
                    }
                }

                // The rectangle between the north-east and south-west corners gives the bounding
                // size, 20 degrees of latitude by 15 of longitude in that example, while Location
                // becomes the north-west corner (30, 5).
                LocationRect rect = new LocationRect(min, northwest);
                this.GeoSize = rect.GeoSize;
                this.Location = max;
            }
            else
            {
                // With no points only GeoSize is reset; Location keeps its previous value.
                this.GeoSize = Size.Empty;
            }
        }

        /// <summary>
        /// Gets the screen <see cref="Geometry"/> for specific <paramref name="zoomLevel"/>.
        /// </summary>
        /// <param name="zoomLevel">The zoom level of the visualization.</param>
        /// <returns>The screen geometry as string.</returns>
        protected override string GetScreenGeometry(int zoomLevel)
        {
            string geometry = string.Empty;

            if (this.logicalPoints != null && this.logicalPoints.Count > 0)
            {
                var logicalPixelPoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.BaseLogicalPoint);
                var pixelPoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.logicalPoints[0]);

                // Every coordinate is written relative to the pixel position of BaseLogicalPoint,
                // not as an absolute map pixel.
                pixelPoint = new Point(pixelPoint.X - logicalPixelPoint.X, pixelPoint.Y - logicalPixelPoint.Y);

                // Path markup prefix: F0 for EvenOdd and F1 for Nonzero, then M and the first
                // point, for example F0 M3,4.
                geometry = string.Format("F{0} ", this.FillRule == FillRule.EvenOdd ? "0" : "1") + "M" + pixelPoint.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // A single point yields only the move command.
                if (this.logicalPoints.Count > 1)
                {
                    geometry += "L";
                    Point prev = logicalPixelPoint;
                    bool first = true;

                    for (int i = 1; i < this.logicalPoints.Count; i++)
                    {
                        pixelPoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.logicalPoints[i]);
                        pixelPoint = new Point(pixelPoint.X - logicalPixelPoint.X, pixelPoint.Y - logicalPixelPoint.Y);

                        // The first point after L is always written. Later points are skipped when
                        // they round to the same pixel as the last kept point. After a point at
                        // (12.3, 6.8), kept as (12, 7), a point at (11.6, 7.2) is dropped and one
                        // at (12.6, 7) is written, which thins dense outlines.
                        if (first)
                        {
                            first = false;
                            prev = new Point(Math.Round(pixelPoint.X), Math.Round(pixelPoint.Y));
                            geometry += pixelPoint.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (Math.Round(pixelPoint.X) != prev.X || Math.Round(pixelPoint.Y) != prev.Y)
                        {
                            geometry += " " + pixelPoint.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            prev = new Point(Math.Round(pixelPoint.X), Math.Round(pixelPoint.Y));
                        }
                    }
                }

                // Only polygons get z, which closes the figure back to its first point.
                if (this is PolygonData)
                {
                    geometry += "z";
                }
            }
            return geometry;
        }

        private void PointsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection rebuilds the whole shape.
            this.UpdateShape();
        }

        #endregion
    }
}
