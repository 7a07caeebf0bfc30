namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a search region.
    /// </summary>
    public class SearchRegion
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the bounding area.
        /// </summary>
        /// <value>The bounding area.</value>
        public MapShape BoundingArea { get; set; }

        /// <summary>
        /// Gets or sets the bounding area.
        /// </summary>
        /// <value>The bounding area.</value>
        public MapShapeData BoundingAreaData { get; set; }

        /// <summary>
        /// Gets or sets the geocode location.
        /// </summary>
        /// <value>The geocode location.</value>
        public GeocodeResult GeocodeLocation { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source { get; set; }

        #endregion
    }
}
