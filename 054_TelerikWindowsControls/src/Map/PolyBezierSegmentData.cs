namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for a PolyBezierSegment of a data path.
    /// Bezier curve is defined by a start point, 2 control points and an end point (or just end points). 
    /// Control points define a curvature of the line and interconnection between 2 segments. 
    /// </summary>
    public class PolyBezierSegmentData : CollectionSegmentData
    {
        #region Private properties
        /// <summary>
        /// Each point after the first follows this prefix without its own command letter, so the
        /// path grammar groups the points three to a curve.
        /// </summary>
        internal override string StartPrefix
        {
            get
            {
                return "C";
            }
        }
        #endregion
    }
}
