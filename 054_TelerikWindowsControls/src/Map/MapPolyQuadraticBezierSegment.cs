/*
 * Converts a list of map locations into the points of a WPF poly-quadratic-Bezier segment,
 * refreshed by UpdateSegment once a map control and a shape base point are available.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Draws curves using one or more QuadraticBezierSegment values.
    /// </summary>
    public class MapPolyQuadraticBezierSegment : MapCollectionSegment
    {
        /// <summary>
        /// Initializes a new instance of the MapPolyQuadraticBezierSegment class
        /// </summary>
        public MapPolyQuadraticBezierSegment()
        {
            this.PathSegment = new System.Windows.Media.PolyQuadraticBezierSegment();
        }

        internal override void UpdateSegment()
        {
            System.Windows.Media.PolyQuadraticBezierSegment polyQuadraticBezierSegment = this.PathSegment as System.Windows.Media.PolyQuadraticBezierSegment;

            if (this.MapControl != null && polyQuadraticBezierSegment != null)
            {
                if (!this.ShapeBasePoint.IsEmpty)
                {
                    PointCollection pointCollection = null;
                    // A null Points list sets the WPF points to null; otherwise ToPointCollection
                    // converts the locations with the canvas, relative to ShapeBasePoint.
                    if (this.Points != null)
                    {
                        pointCollection = this.Points.ToPointCollection(this.MapCanvas, this.ShapeBasePoint);
                    }
                    polyQuadraticBezierSegment.Points = pointCollection;
                }
            }
        }
    }
}
