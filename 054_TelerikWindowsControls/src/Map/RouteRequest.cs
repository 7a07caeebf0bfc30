using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a class that prepare route request option.
    /// </summary>
    public class RouteRequest : RequestBase
    {
        /// <summary>
        /// Initializes a new instance of the RouteRequest class.
        /// </summary>
        public RouteRequest()
        {
            this.Options = new RouteOptions();
            // Waypoints are sent in collection order; each consecutive pair gives one leg.
            this.Waypoints = new LocationCollection();
        }

        /// <summary>
        /// Gets or sets the route options.
        /// </summary>
        public RouteOptions Options
        {
            // Must not be null when the request is sent; its values are read without checks.
            get;
            set;
        }

        /// <summary>
        /// Gets the collection of waypoints.
        /// </summary>
        public LocationCollection Waypoints
        {
            get;
            private set;
        }
    }
}
