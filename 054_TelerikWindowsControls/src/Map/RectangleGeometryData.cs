/*
 * Describes a map rectangle, possibly with rounded corners, through either two corner Locations or
 * a LocationRect, and keeps the two in step. CalculateLogicalCoordinates projects the corners and
 * a corner-radius point into logical space. GetScreenGeometry then converts those to pixels and
 * writes lines and arcs in path markup. A rectangle whose GeoSize is empty is instead sized from
 * its Width and Height, converted through the spatial reference.
 */
using System.Globalization;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the geometry of a MapRectangleShape object.
    /// </summary>
    public class RectangleGeometryData : GeometryData
    {
        private double radiusX;
        private double radiusY;
        private LocationRect rect;
        private Location point1;
        private Location point2;
        /// <summary>
        /// Guards the two-way link between the corner points and Rect, so that setting one side
        /// updates the other without bouncing back.
        /// </summary>
        private bool recursiveSetRect;

        private Point topLeftLogicalPoint;
        private Point bottomRightLogicalPoint;
        private Point logicalRadiusPoint;
        
        /// <summary>
        /// Gets and sets the first Location of a RectangleGeometry.        
        /// </summary>
        public Location Point1
        {
            get { return this.point1; }
            set
            {
                this.point1 = value;
                this.UpdateRectangle();
                this.OnPropertyChanged("Point1");
            }
        }

        /// <summary>
        /// Gets and sets the second Location of a RectangleGeometry.        
        /// </summary>
        public Location Point2
        {
            get { return this.point2; }
            set
            {
                this.point2 = value;
                this.UpdateRectangle();
                this.OnPropertyChanged("Point2");
            }
        }

        /// <summary>
        /// Gets and sets the x-radius of the ellipse that rounds the corners of a RectangleGeometry
        /// </summary>   
        public double RadiusX
        {
            get { return this.radiusX; }
            set
            {
                this.radiusX = value;
                // The corner radii do not change Northwest or GeoSize, so the flag is set before
                // RefreshGeoBounds to mark the geometry as changed.
                this.ForceGeometryBoundsChanged = true;
                this.RefreshGeoBounds();
                this.OnPropertyChanged("RadiusX");
            }
        }

        /// <summary>
        /// Gets and sets the y-radius of the ellipse that rounds the corners of a RectangleGeometry
        /// </summary>   
        public double RadiusY
        {
            get { return this.radiusY; }
            set
            {
                this.radiusY = value;
                this.ForceGeometryBoundsChanged = true;
                this.RefreshGeoBounds();
                this.OnPropertyChanged("RadiusY");
            }
        }

        /// <summary>
        /// Gets and sets the Rect of a RectangleGeometry. If the Point1 and Point2  properties are set, the value of the Rect property is ignored.
        /// </summary>     
        public LocationRect Rect
        {
            get { return this.rect; }
            set
            {
                this.rect = value;
                // A Rect with a non-empty GeoSize pushes its corners into Point1 and Point2. The
                // guard stops UpdateRectangle from building a new Rect from them in turn.
                if (!this.recursiveSetRect)
                {
                    if (!this.rect.GeoSize.IsEmpty)
                    {
                        this.recursiveSetRect = true;
                        this.Point1 = this.rect.Northwest;
                        this.Point2 = this.rect.Southeast;
                        this.recursiveSetRect = false;
                    }
                }
                
                this.RefreshGeoBounds();
                this.OnPropertyChanged("Rect");
            }
        }
      
        internal static string GetRectangleGeometry(LogicalToScreenParameters logicalToScreenParameters, Rect bounds, Point radiusPoint, Point basePoint)
        {
            Point topLeft = new Point(bounds.Left, bounds.Top);
            Point bottomRight = new Point(bounds.Right, bounds.Bottom);

            topLeft = MapMathHelper.LogicalToPixel(logicalToScreenParameters, topLeft, basePoint);
            bottomRight = MapMathHelper.LogicalToPixel(logicalToScreenParameters, bottomRight, basePoint);            
            bounds = new Rect(topLeft, bottomRight);

            radiusPoint = MapMathHelper.LogicalToPixel(logicalToScreenParameters, radiusPoint, basePoint);
            // The rounding size is the radius point's pixel offset from the top-left corner; a
            // top-left of (100,50) and a radius point of (110,58) give rounding of 10 by 8.
            Size roundingSize = new Size(radiusPoint.X - topLeft.X, radiusPoint.Y - topLeft.Y);
            
            string result = GetRectangleGeometry(bounds, roundingSize);
            return result;         
        }

        internal override void ShiftFromBase(Location shift)
        {
            // Width, Height and the MapControl are carried over, and only the northwest corner
            // moves; assigning through the Rect setter keeps Point1 and Point2 in step.
            LocationRect newRect = new LocationRect(this.Rect.North + shift.Latitude, this.Rect.West + shift.Longitude, this.Rect.Width, this.Rect.Height);
            newRect.MapControl = this.Rect.MapControl;
            this.Rect = newRect;
        }

        internal override void UpdateGeoBounds()
        {
            LocationRect rect = this.Rect;
            this.Northwest = rect.Northwest;
            // An empty GeoSize means the rectangle was given by Width and Height, which are then
            // used as the size.
            if (rect.GeoSize == Size.Empty)
            {
                this.GeoSize = new Size(rect.Width, rect.Height);
            }
            else
            {
                this.GeoSize = rect.GeoSize;
            }
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            Point logicalNorthwest = spatialReference.GeographicToLogical(this.rect.Northwest);
            Point logicalSoutheast = this.GetBottomRightPoint(spatialReference);
            this.topLeftLogicalPoint = logicalNorthwest;
            this.bottomRightLogicalPoint = logicalSoutheast;
            // The center is the midpoint of the projected corners; for example, (0.2,0.3) and
            // (0.4,0.5) give (0.3,0.4), which caps the corner radius.
            Point center = new Point(logicalNorthwest.X + (logicalSoutheast.X - logicalNorthwest.X) / 2, logicalNorthwest.Y + (logicalSoutheast.Y - logicalNorthwest.Y) / 2);            
            this.SetLogicalRadiusPoint(spatialReference, center);
        }
       
        internal override string GetScreenGeometry(LogicalToScreenParameters logicalToScreenParameters, Point basePoint)
        {
            Rect logicalBounds = new Rect(this.topLeftLogicalPoint, this.bottomRightLogicalPoint);
            string result = GetRectangleGeometry(logicalToScreenParameters, logicalBounds, this.logicalRadiusPoint, basePoint);
            return result;
        }
        
        private static string GetRectangleGeometry(Rect bounds, Size roundingSize)
        {
            var builder = new StringBuilder();
            Point arcSegmentSizePoint = new Point(roundingSize.Width, roundingSize.Height);
            
            // Traces the outline clockwise starting just right of the top-left corner. For bounds
            // (0,0)-(100,50) and rounding 10 by 8, the markup begins "M10,0 L90,0
            // A10,8,0,0,1,100,8" and the last arc returns to (10,0).
            Point point = new Point(bounds.Left + roundingSize.Width, bounds.Top);
            builder.AppendFormat("M{0} ", point.ToString(CultureInfo.InvariantCulture));
            AddLine(builder, new Point(bounds.Right - roundingSize.Width, bounds.Top));
            AddArcSegment(builder, new Point(bounds.Right, bounds.Top + roundingSize.Height), arcSegmentSizePoint);

            AddLine(builder, new Point(bounds.Right, bounds.Bottom - roundingSize.Height));
            AddArcSegment(builder, new Point(bounds.Right - roundingSize.Width, bounds.Bottom), arcSegmentSizePoint);

            AddLine(builder, new Point(bounds.Left + roundingSize.Width, bounds.Bottom));
            AddArcSegment(builder, new Point(bounds.Left, bounds.Bottom - roundingSize.Height), arcSegmentSizePoint);

            AddLine(builder, new Point(bounds.Left, bounds.Top + roundingSize.Height));
            AddArcSegment(builder, new Point(bounds.Left + roundingSize.Width, bounds.Top), arcSegmentSizePoint);
            return builder.ToString();
        }

        private static void AddLine(StringBuilder builder, Point point)
        {
            builder.AppendFormat("L{0} ", point.ToString(CultureInfo.InvariantCulture));
        }

        private static void AddArcSegment(StringBuilder builder, Point point, Point segmentSizePoint)
        {
            // The arc uses rotation 0, the small-arc flag 0 and sweep direction 1, that is
            // clockwise, which rounds each corner outward.
            builder.AppendFormat("A{0},0,0,1,{1} ", segmentSizePoint.ToString(CultureInfo.InvariantCulture), point.ToString(CultureInfo.InvariantCulture));
        }    
       
        private Point GetBottomRightPoint(ISpatialReference spatialReference)
        {
            Point result;
            
            // With no GeoSize, Width and Height are converted to reference units at the northwest
            // corner, then added to its longitude and subtracted from its latitude to reach the
            // southeast corner.
            if (this.rect.GeoSize == System.Windows.Size.Empty)
            {
                Location bottomRight = this.rect.Northwest;                
                Size geoSize = spatialReference.GetSizeInReferenceUnits(bottomRight, new Size(this.rect.Width, this.rect.Height));
                bottomRight.Longitude = bottomRight.Longitude + geoSize.Width;
                bottomRight.Latitude = bottomRight.Latitude - geoSize.Height;
                result = spatialReference.GeographicToLogical(bottomRight);
            }
            else
            {
                result = spatialReference.GeographicToLogical(this.rect.Southeast);
            }

            return result;
        }
             
        private void SetLogicalRadiusPoint(ISpatialReference spatialReference, Point center)
        {                       
            Location radiusGeographicPoint = new Location(this.rect.North, this.rect.West);
            // The radius point is found by moving from the northwest corner by RadiusX in
            // longitude and RadiusY in latitude, then projecting the result.
            radiusGeographicPoint.Longitude += this.radiusX;
            radiusGeographicPoint.Latitude -= this.radiusY;
            Point radiusLogicalPoint = spatialReference.GeographicToLogical(radiusGeographicPoint);

            // Clamping to the center keeps each rounding at most half the rectangle's width or
            // height; with a center X of 0.3, a radius point X of 0.35 becomes 0.3.
            if (radiusLogicalPoint.X > center.X)
            {
                radiusLogicalPoint.X = center.X;
            }

            if (radiusLogicalPoint.Y > center.Y)
            {
                radiusLogicalPoint.Y = center.Y;
            }
            
            this.logicalRadiusPoint = radiusLogicalPoint;
        }

        private void UpdateRectangle()
        {
            if (!this.recursiveSetRect)
            {
                Location point1 = this.Point1;
                // Rect is rebuilt only once both corners are set. The guard stops the Rect setter
                // from writing the corners back while they are being set.
                if (!point1.IsEmpty && !this.Point2.IsEmpty)
                {
                    this.recursiveSetRect = true;
                    this.Rect = new LocationRect(this.Point1, this.Point2);
                    this.recursiveSetRect = false;
                }
            }
        }       
    }
}
