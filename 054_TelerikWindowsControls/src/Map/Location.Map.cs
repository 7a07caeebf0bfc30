namespace Telerik.Windows.Controls.Map
{
    using System.Windows;

    /// <summary>
    /// Conversions between locations, logical points and pixels of a <see cref="RadMap"/>.
    /// With useTileLayer the tiles' current (possibly animating) viewport is used, otherwise
    /// the map's target view.
    /// </summary>
    public partial struct Location
    {
        /// <summary>Gets the location under a pixel of the map.</summary>
        public static Location GetCoordinates(RadMap map, Point point)
        {
            return GetCoordinates(map, point, true);
        }

        /// <summary>Gets the location under a pixel of the map.</summary>
        public static Location GetCoordinates(RadMap map, Point point, bool useTileLayer)
        {
            return map.SpatialReference.LogicalToGeographic(PixelToLogical(map, point, useTileLayer));
        }

        /// <summary>Gets the map pixel of a logical point.</summary>
        public static Point LogicalToPixel(RadMap map, Point logicalPoint)
        {
            return LogicalToPixel(map, logicalPoint, true);
        }

        /// <summary>Gets the map pixel of a logical point.</summary>
        public static Point LogicalToPixel(RadMap map, Point logicalPoint, bool useTileLayer)
        {
            Point origin;
            double logicalWidth;
            GetViewport(map, useTileLayer, out origin, out logicalWidth);
            return MapMathHelper.LogicalToPixel(
                new LogicalToScreenParameters { LogicalOrigin = origin, LogicalWidth = logicalWidth, PixelWidth = map.MapViewPixelSize.Width },
                logicalPoint);
        }

        /// <summary>
        /// Gets the pixel of a logical point inside an element whose top left is at the logical
        /// origin and that is pixelWidth pixels wide, at the map's current scale.
        /// </summary>
        public static Point LogicalToPixel(double pixelWidth, RadMap map, Point logicalOrigin, Point logicalPoint, bool useTileLayer)
        {
            Point origin;
            double logicalWidth;
            GetViewport(map, useTileLayer, out origin, out logicalWidth);
            double viewPixelWidth = map.MapViewPixelSize.Width;
            if (viewPixelWidth == 0)
            {
                return new Point(0, 0);
            }

            return MapMathHelper.LogicalToPixel(
                new LogicalToScreenParameters { LogicalOrigin = logicalOrigin, LogicalWidth = pixelWidth * logicalWidth / viewPixelWidth, PixelWidth = pixelWidth },
                logicalPoint);
        }

        /// <summary>Gets the logical point under a pixel of the map.</summary>
        public static Point PixelToLogical(RadMap map, Point point, bool useTileLayer)
        {
            Point origin;
            double logicalWidth;
            GetViewport(map, useTileLayer, out origin, out logicalWidth);
            double pixelWidth = map.MapViewPixelSize.Width;
            if (pixelWidth == 0)
            {
                return origin;
            }

            return new Point(origin.X + point.X * logicalWidth / pixelWidth, origin.Y + point.Y * logicalWidth / pixelWidth);
        }

        /// <summary>Gets the pixel of this location on the map.</summary>
        public Point GetPoint(RadMap map)
        {
            return LogicalToPixel(map, map.SpatialReference.GeographicToLogical(this));
        }

        private static void GetViewport(RadMap map, bool useTileLayer, out Point origin, out double logicalWidth)
        {
            MultiScaleImage image = map.MasterImage;
            if (useTileLayer && image != null)
            {
                origin = image.ViewportOrigin;
                logicalWidth = image.ViewportWidth;
            }
            else
            {
                origin = map.LogicalOrigin;
                logicalWidth = map.MapViewLogicalSize.Width;
            }
        }
    }
}
