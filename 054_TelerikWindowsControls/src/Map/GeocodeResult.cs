namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This inherits LocationData. BestView holds a LocationRect, and DisplayName and EntityType
    /// are passed through as text.
    /// </summary>
    public class GeocodeResult : LocationData
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public Address Address { get; set; }

        /// <summary>
        /// Gets or sets the best view.
        /// </summary>
        /// <value>The best view.</value>
        public LocationRect BestView { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity.
        /// </summary>
        /// <value>The type of the entity.</value>
        public string EntityType { get; set; }
    }
}
