namespace Telerik.Windows.Controls.Map
{
    using System.Windows;

    /// <summary>
    /// The parts of <see cref="LocationRect"/> that are worked out against a map.
    /// </summary>
    public partial struct LocationRect
    {
        private RadMap mapControl;

        /// <summary>Gets or sets the map the view center and zoom level are computed for.</summary>
        public RadMap MapControl
        {
            get { return this.mapControl; }
            set { this.mapControl = value; }
        }

        /// <summary>
        /// Gets the center of the rectangle in the map's projection (the middle of its logical
        /// corners), or the middle in degrees without a map.
        /// </summary>
        public Location ViewCenter
        {
            get
            {
                if (this.mapControl == null || this.mapControl.SpatialReference == null)
                {
                    return new Location((this.North + this.South) / 2, (this.West + this.East) / 2);
                }

                ISpatialReference reference = this.mapControl.SpatialReference;
                Point nw = reference.GeographicToLogical(this.Northwest);
                Point se = reference.GeographicToLogical(this.Southeast);
                return reference.LogicalToGeographic(new Point((nw.X + se.X) / 2, (nw.Y + se.Y) / 2));
            }
        }

        /// <summary>
        /// Gets the largest zoom level of the map at which the whole rectangle fits in the map's
        /// view; the map's minimum zoom level when none does or there is no map.
        /// </summary>
        public int ZoomLevel
        {
            get
            {
                RadMap map = this.mapControl;
                if (map == null)
                {
                    return 1;
                }

                Size view = map.MapViewPixelSize;
                for (int zoom = map.MaxZoomLevel; zoom > map.MinZoomLevel; zoom--)
                {
                    Size size = map.GetPixelSizeAtZoomLevel(this, zoom);
                    if (!size.IsEmpty && size.Width <= view.Width && size.Height <= view.Height)
                    {
                        return zoom;
                    }
                }

                return map.MinZoomLevel;
            }
        }
    }
}
