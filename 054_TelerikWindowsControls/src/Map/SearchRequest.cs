namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a search request.
    /// </summary>
    public class SearchRequest : RequestBase
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        /// <value>The query.</value>
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets the search options.
        /// </summary>
        /// <value>The search options.</value>
        public SearchOptions SearchOptions { get; set; }

        #endregion
    }
}
