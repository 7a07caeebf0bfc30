namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a search result set.
    /// </summary>
    public class SearchResultSet
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultSet" /> class.
        /// </summary>
        public SearchResultSet()
        {
            // Both collections always exist and may be empty. SearchRegion, by contrast, may stay
            // null when the service sends no region.
            this.AlternateSearchRegions = new SearchRegionCollection();
            this.Results = new SearchResultCollection();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the alternative search regions.
        /// </summary>
        /// <value>The alternative search regions.</value>
        public SearchRegionCollection AlternateSearchRegions { get; private set; }

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>The results.</value>
        public SearchResultCollection Results { get; private set; }

        /// <summary>
        /// Gets or sets the search region.
        /// </summary>
        /// <value>The search region.</value>
        public SearchRegion SearchRegion { get; set; }

        #endregion
    }
}
