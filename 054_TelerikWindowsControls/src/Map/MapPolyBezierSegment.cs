/*
 * Converts a list of map locations into the points of a WPF poly-Bezier segment on the map canvas,
 * through UpdateSegment.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents one or more Bezier curves.
    /// </summary>
    public class MapPolyBezierSegment : MapCollectionSegment
    {
        /// <summary>
        /// Initializes a new instance of the MapPolyBezierSegment class.
        /// </summary>
        public MapPolyBezierSegment()
        {
            this.PathSegment = new System.Windows.Media.PolyBezierSegment();
        }

        internal override void UpdateSegment()
        {
            System.Windows.Media.PolyBezierSegment polyBezierSegment = this.PathSegment as System.Windows.Media.PolyBezierSegment;

            if (this.MapControl != null && polyBezierSegment != null)
            {
                // Points are refreshed only when a map is attached and a shape base point is set.
                // The converted points are relative to that base point, and a null Points list
                // sets the WPF points to null.
                if (!this.ShapeBasePoint.IsEmpty)
                {
                    PointCollection pointCollection = null;
                    if (this.Points != null)
                    {
                        pointCollection = this.Points.ToPointCollection(this.MapCanvas, this.ShapeBasePoint);
                    }
                    polyBezierSegment.Points = pointCollection;
                }
            }
        }
    }
}
