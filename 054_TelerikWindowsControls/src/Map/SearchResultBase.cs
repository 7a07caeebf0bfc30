namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a Search service's result.
    /// </summary>
    public class SearchResultBase
    {
        /// <summary>
        /// Gets or sets the distance from its parent.
        /// </summary>
        /// <value>The distance.</value>
        public double Distance { get; set; }

        /// <summary>
        /// Gets or sets the Id for that search result.
        /// </summary>
        /// <value>The Id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the contained location data.
        /// </summary>
        /// <value>The location data.</value>
        public LocationData LocationData { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
    }
}
