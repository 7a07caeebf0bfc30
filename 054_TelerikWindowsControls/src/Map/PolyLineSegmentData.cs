namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines a polyline section of a path geometry.
    /// </summary>
    public class PolyLineSegmentData : CollectionSegmentData
    {
        /// <summary>
        /// Markup command letter that starts a polyline segment: straight lines to each point.
        /// </summary>
        internal override string StartPrefix
        {
            get
            {
                return "L";
            }
        }
    }
}
