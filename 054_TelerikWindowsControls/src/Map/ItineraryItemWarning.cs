namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a warning for itinerary item.
    /// </summary>
    public class ItineraryItemWarning
    {
        /// <summary>
        /// Gets or sets the warning severity.
        /// </summary>
        public ItineraryWarningSeverity Severity
        {
            // Severity and WarningType are both converted from service enums with ConvertTo.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the description of warning.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the warning type.
        /// </summary>
        public ItineraryWarningType WarningType
        {
            get;
            set;
        }
    }
}
