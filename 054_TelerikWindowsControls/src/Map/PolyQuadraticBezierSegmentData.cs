namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for a PolyQuadraticBezierSegment of a data path.
    /// Quadratic Bezier curve is defined by a start point, 1 control point and an end point (or just end points). 
    /// Control points define a curvature of the line and interconnection between 2 segments. 
    /// </summary>
    public class PolyQuadraticBezierSegmentData : CollectionSegmentData
    {
        #region Private properties
        /// <summary>
        /// Points after the first follow this prefix without their own command letters, so the path
        /// grammar pairs them up as control point and end point.
        /// </summary>
        internal override string StartPrefix
        {
            get
            {
                return "Q";
            }
        }
        #endregion
    }
}
