namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a search response.
    /// </summary>
    public class SearchResponse : ResponseBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResponse" /> class.
        /// </summary>
        public SearchResponse()
        {
            // ResultSets always exists, even on error, so consumers can enumerate it without a
            // null check.
            this.ResultSets = new SearchResultSetCollection();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the result sets.
        /// </summary>
        /// <value>The result sets.</value>
        public SearchResultSetCollection ResultSets { get; private set; }

        #endregion
    }
}
