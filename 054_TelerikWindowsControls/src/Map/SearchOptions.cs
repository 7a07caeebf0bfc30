namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents options for search requests.
    /// </summary>
    public class SearchOptions
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchOptions" /> class.
        /// </summary>
        public SearchOptions()
        {
            // These are the defaults: autocorrect on, 10 results starting at index 0, business
            // listings sorted by relevance. Radius stays 0 and Filters stays null unless they are
            // set.
            this.AutocorrectQuery = true;
            this.Count = 10;
            this.ListingType = ListingType.Business;
            this.SortOrder = SortOrder.Relevance;
            this.StartingIndex = 0;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets whether to allow for autocorrection of query underway.
        /// </summary>
        /// <value>If true, autocorrection is enabled; if false, autocorrection is disabled.</value>
        public bool AutocorrectQuery { get; set; }

        /// <summary>
        /// Gets or sets the number of results to be returned.
        /// </summary>
        /// <value>The number of results.</value>
        public int Count { get; set; }

        /// <summary>
        /// Gets or sets the filters.
        /// </summary>
        /// <value>The filters.</value>
        public FilterExpressionBase Filters { get; set; }

        /// <summary>
        /// Gets or sets the type of records to return in a result set.
        /// </summary>
        /// <value>The type of records to return in a result set.</value>
        public ListingType ListingType { get; set; }

        /// <summary>
        /// Gets or sets whether to return the parsed query instead of returning search results.
        /// </summary>
        /// <value>If true, no search results will be returned.</value>
        public bool ParseOnly { get; set; }

        /// <summary>
        /// Gets or sets the radius in which to look for records from the user's location.
        /// </summary>
        /// <value>The radius.</value>
        public double Radius { get; set; }

        /// <summary>
        /// Gets or sets the order in which to sort the result sets.
        /// </summary>
        /// <value>The sort order.</value>
        public SortOrder SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the index of the first search result to return.
        /// </summary>
        /// <value>The starting index.</value>
        public int StartingIndex { get; set; }

        #endregion
    }
}
