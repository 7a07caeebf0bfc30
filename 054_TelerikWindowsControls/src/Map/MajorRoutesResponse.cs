using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a class contains the route response object as returned by the route service.
    /// </summary>
    public class MajorRoutesResponse : ResponseBase
    {
        /// <summary>
        /// Initializes a new instance of the MajorRoutesResponse class.
        /// </summary>
        public MajorRoutesResponse()
        {
            // Both collections start empty and are only added to, so they are empty rather than
            // null when the call fails.
            this.Routes = new RouteResultCollection();
            this.StartingPoints = new LocationCollection();
        }

        /// <summary>
        /// Gets the routes collection of the route.
        /// </summary>
        public RouteResultCollection Routes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of starting points of the route.
        /// </summary>
        public LocationCollection StartingPoints
        {
            get;
            private set;
        }
    }

}
