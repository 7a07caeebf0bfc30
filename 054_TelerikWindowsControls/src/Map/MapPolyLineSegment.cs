using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Draws a series of connected lines given a collection of Point values.
    /// </summary>
    public class MapPolyLineSegment : MapCollectionSegment
    {
        /// <summary>
        /// Initializes a new instance of the MapPolyLineSegment class.
        /// </summary>
        public MapPolyLineSegment()
        {
            this.PathSegment = new System.Windows.Media.PolyLineSegment();
        }
        
        internal override void UpdateSegment()
        {
            System.Windows.Media.PolyLineSegment polyLineSegment = this.PathSegment as System.Windows.Media.PolyLineSegment;
            if (this.MapControl != null && polyLineSegment != null)
            {
                // Nothing is converted until ShapeBasePoint is set, because points are relative to
                // it; the old points stay in place.
                if (!this.ShapeBasePoint.IsEmpty)
                {
                    PointCollection pointCollection = null;
                    if (this.Points != null)
                    {
                        pointCollection = this.Points.ToPointCollection(this.MapCanvas, this.ShapeBasePoint);
                    }
                    // A null Points collection clears the drawing segment's points rather than
                    // leaving stale ones.
                    polyLineSegment.Points = pointCollection;
                }
            }
        }
    }
}
