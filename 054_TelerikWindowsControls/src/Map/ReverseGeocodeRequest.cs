namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a reverse Geocode request to a Geocode service.
    /// </summary>
    public class ReverseGeocodeRequest : RequestBase
    {
        /// <summary>
        /// Gets or sets the Location (Latitude and Longitude) of the geocoded address.
        /// </summary>
        public Location Location { get; set; }
    }
}
