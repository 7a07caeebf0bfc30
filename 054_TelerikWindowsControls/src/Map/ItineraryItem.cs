namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents detailed description of the route coordinate.
    /// </summary>
    public class ItineraryItem
    {
        /// <summary>
        /// Initializes a new instance of the ItineraryItem class.
        /// </summary>
        public ItineraryItem()
        {
            // Both collections are created here and have private setters, so they are never null
            // and are only filled in place.
            this.Hints = new ItineraryItemHintCollection();
            this.Warnings = new ItineraryItemWarningCollection();
        }

        /// <summary>
        /// Gets or sets the compass direction.
        /// </summary>
        public string CompassDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the collection of navigation description including additional traffic, irregular driving and other kind hints.
        /// </summary>
        public ItineraryItemHintCollection Hints
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        public Location Location
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the maneuver.
        /// </summary>
        public ManeuverType ManeuverType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the route summary.
        /// </summary>
        public RouteSummary Summary
        {
            // Null when the service sent no summary for this step.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the description of the itinerary item.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the collection of warnings.
        /// </summary>
        public ItineraryItemWarningCollection Warnings
        {
            get;
            private set;
        }
    }  
}
