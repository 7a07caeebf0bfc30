namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a leg that defines the path between successive waypoints along a trip.
    /// </summary>
    public class RouteLeg
    {
        /// <summary>
        /// Initializes a new instance of the RouteLeg class.
        /// </summary>
        public RouteLeg()
        {
            // Items follow the order the service returned them in.
            this.Itinerary = new ItineraryItemCollection();
        }

        /// <summary>
        /// Gets or sets the actual ending location.
        /// </summary>
        public Location ActualEnd
        {
            // Set from the service reply; a default Location when the service omitted it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the actual starting location.
        /// </summary>
        public Location ActualStart
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the itinerary items.
        /// </summary>
        public ItineraryItemCollection Itinerary
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the route summary.
        /// </summary>
        public RouteSummary Summary
        {
            // Null when the service sent no leg summary.
            get;
            set;
        }
    }
}
