namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the points in a path between route waypoints.
    /// </summary>
    public class RoutePath
    {
        /// <summary>
        /// Initializes a new instance of the RoutePath class.
        /// </summary>
        public RoutePath()
        {
            // Created empty and filled in service order.
            this.Points = new LocationCollection();
        }

        /// <summary>
        /// Gets the collection of points that represent the path. 
        /// </summary>
        public LocationCollection Points
        {
            get;
            private set;
        }
    }
}
