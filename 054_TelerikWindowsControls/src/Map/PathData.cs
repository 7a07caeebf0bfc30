using System;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A <see cref="MapShapeData"/> that represents a <see cref="Geometry"/>.
    /// </summary>
    public class PathData : MapShapeData
    {
        #region Fields

        private GeometryData data;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="GeometryData"/>.
        /// The <see cref="Geometry"/> must contain geographic coordinates for proper rendering.
        /// </summary>
        public GeometryData Data
        {
            get
            {
                return this.data;
            }
            set
            {
                // Only a different instance unsubscribes, resubscribes and redraws. Setting the
                // same instance again does nothing.
                if (this.data != value)
                {
                    // Unsubscribe from the old geometry first. Otherwise, changes to a geometry
                    // that is no longer shown would still redraw this shape, and the old geometry
                    // would keep this object alive.
                    if (this.data != null)
                    {
                        this.data.GeometryBoundsChanged -= this.GeoGeometryBoundsChanged;
                    }

                    this.data = value;

                    if (this.data != null)
                    {
                        this.data.GeometryBoundsChanged += this.GeoGeometryBoundsChanged;
                    }
                    // Redraws even when the new value is null, so clearing Data also clears the
                    // drawn shape.
                    this.UpdateShape();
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
            // With no spatial reference there is nothing to project into, so the logical
            // coordinates are left as they were.
            if (this.SpatialReference != null)
            {
                // The base call runs first so that BaseLogicalPoint is current before the geometry
                // projects its own points.
                base.CalculateLogicalCoordinates();

                if (this.Data != null)
                {
                    this.Data.CalculateLogicalCoordinates(this.SpatialReference);
                }
            }
        }

        /// <summary>
        /// Updates the GeoBounds.
        /// </summary>
        protected override void UpdateGeoBounds()
        {
            // When Data is null, GeoSize and Location keep their previous values instead of being
            // reset.
            if (this.Data != null)
            {
                this.GeoSize = this.Data.GeoSize;
                // The shape is anchored at the geometry's north-west corner. Screen points are
                // drawn relative to this anchor.
                this.Location = this.Data.Northwest;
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

            if (this.SpatialReference != null)
            {
                // This is the pixel position of the shape's anchor. The geometry takes it so that
                // it can emit coordinates relative to the anchor.
                var logicalPixelPoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.BaseLogicalPoint);

                //// converted to pixels with all operations
                if (this.Data != null)
                {
                    geometry = this.Data.GetScreenGeometry(this.ToScreenParameters, logicalPixelPoint);
                }
            }

            return geometry;
        }

        /// <summary>
        /// A change to the geometry's bounds triggers a full redraw, through the same path as
        /// assigning a new Data.
        /// </summary>
        private void GeoGeometryBoundsChanged(object sender, EventArgs e)
        {
            this.UpdateShape();
        }

        #endregion
    }
}
