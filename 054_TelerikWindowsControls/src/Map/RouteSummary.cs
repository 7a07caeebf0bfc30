namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Summary information about the route
    /// </summary>
    public class RouteSummary
    {
        /// <summary>
        /// Gets or sets the bounding rectangle.
        /// </summary>
        public LocationRect BoundingRectangle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        public double Distance
        {
            // Measured in the distance unit sent in the user profile.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the time in seconds.
        /// </summary>
        public long TimeInSeconds
        {
            // A long, so long routes cannot overflow an int count of seconds.
            get;
            set;
        }
    }
}
