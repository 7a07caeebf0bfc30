/*
 * Describes a straight map line between two geographic locations and turns it into path markup.
 * Setting either endpoint calls UpdateShape. UpdateGeoBounds derives the line's bounding box, and
 * CalculateLogicalCoordinates projects both endpoints through the spatial reference.
 * GetScreenGeometry then emits a single move-and-line command in pixel coordinates relative to the
 * shape's base point.
 */
using System.Globalization;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public class LineData : MapShapeData
    {
        private Location point1 = Telerik.Windows.Controls.Map.Location.Empty;
        private Location point2 = Telerik.Windows.Controls.Map.Location.Empty;
       
        private Point logicalPoint1;
        private Point logicalPoint2;

        public Location Point1
        {
            get
            {
                return this.point1;
            }
            set
            {
                this.point1 = value;
                this.UpdateShape();
                this.OnPropertyChanged("Point1");
            }
        }

        public Location Point2
        {
            get
            {
                return this.point2;
            }
            set
            {
                this.point2 = value;
                this.UpdateShape();
                this.OnPropertyChanged("Point2");
            }
        }
                        
        protected override void CalculateLogicalCoordinates()
        {
            // With no spatial reference nothing is projected, and the logical points keep their
            // previous values.
            if (this.SpatialReference != null)
            {
                base.CalculateLogicalCoordinates();
                this.logicalPoint1 = this.SpatialReference.GeographicToLogical(this.point1);
                this.logicalPoint2 = this.SpatialReference.GeographicToLogical(this.point2);
            }
        }
        
        protected override void UpdateGeoBounds()
        {
            // Bounds exist only when both endpoints are set; the shape's Location becomes the
            // northwest corner of the box spanned by the two points, whatever order they were
            // given in.
            if (this.point1 != Telerik.Windows.Controls.Map.Location.Empty && this.point2 != Telerik.Windows.Controls.Map.Location.Empty)
            {
                LocationRect rect = new LocationRect(this.point1, this.point2);
                this.GeoSize = rect.GeoSize;
                this.Location = rect.Northwest;
            }
            else
            {
                this.GeoSize = Size.Empty;
            }
        }
        
        protected override string GetScreenGeometry(int zoomLevel)
        {
            string result = string.Empty;
            // Without a spatial reference the result is an empty string. Otherwise both endpoints
            // are offset by the base point's pixel position, giving markup such as "M10,20
            // L110,70".
            if (this.SpatialReference != null)
            {
                Point basePoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.BaseLogicalPoint);
                Point point1 = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.logicalPoint1, basePoint);
                Point point2 = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.logicalPoint2, basePoint);
                
                var resultBuilder = new StringBuilder();
                resultBuilder.AppendFormat("M{0} L{1}", point1.ToString(CultureInfo.InvariantCulture), point2.ToString(CultureInfo.InvariantCulture));
                result = resultBuilder.ToString();
            }

            return result;
        }
    }
}
