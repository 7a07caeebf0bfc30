using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a class contains the route Result object as returned by the route service.
    /// </summary>
    public class RouteResult
    {
        /// <summary>
        /// Initializes a new instance of the RouteResult class.
        /// </summary>
        public RouteResult()
        {
            // Legs are added in service order and the collection is never null.
            this.Legs = new RouteLegCollection();
        }

        /// <summary>
        /// Gets the collection of route legs.
        /// </summary>
        public RouteLegCollection Legs
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the route path.
        /// </summary>
        public RoutePath RoutePath
        {
            // Null unless the service returned a path.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the route summary.
        /// </summary>
        public RouteSummary Summary
        {
            get;
            set;
        }
    } 
}
