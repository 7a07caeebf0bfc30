using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a specialized kind of search result.
    /// </summary>
    public class CommunityContentSearchResult : SearchResultBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunityContentSearchResult" /> class.
        /// </summary>
        public CommunityContentSearchResult()
        {
            // This dictionary is created here so the search provider can clear and refill it
            // without a null check.
            this.AdditionalProperties = new Dictionary<string, object>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the additional properties.
        /// </summary>
        /// <value>The additional properties.</value>
        public Dictionary<string, object> AdditionalProperties { get; private set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        #endregion
    }
}
