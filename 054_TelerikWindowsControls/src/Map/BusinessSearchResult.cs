using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a specialized search result.
    /// </summary>
    public class BusinessSearchResult : SearchResultBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessSearchResult" /> class.
        /// </summary>
        public BusinessSearchResult()
        {
            // Every collection is created here and is exposed only through private setters. Code
            // that processes results must therefore clear and refill these collections rather than
            // replace them.
            this.AdditionalProperties = new Dictionary<string, object>();
            this.Categories = new CategoryCollection();
            this.CategorySpecificProperties = new Dictionary<int, CategorySpecificPropertySet>();
            this.Neighborhoods = new NeighborhoodCollection();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the additional properties.
        /// </summary>
        /// <value>The additional properties.</value>
        public Dictionary<string, object> AdditionalProperties { get; private set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public Address Address { get; set; }

        /// <summary>
        /// Gets the categories.
        /// </summary>
        /// <value>The categories.</value>
        public CategoryCollection Categories { get; private set; }

        /// <summary>
        /// Gets the category specific properties.
        /// </summary>
        /// <value>The category specific properties.</value>
        public Dictionary<int, CategorySpecificPropertySet> CategorySpecificProperties { get; private set; }

        /// <summary>
        /// Gets the neighborhoods.
        /// </summary>
        /// <value>The neighborhoods.</value>
        public NeighborhoodCollection Neighborhoods { get; private set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>The phone number.</value>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the rating count.
        /// </summary>
        /// <value>The rating count.</value>
        public int RatingCount { get; set; }

        /// <summary>
        /// Gets or sets the review count.
        /// </summary>
        /// <value>The review count.</value>
        public int ReviewCount { get; set; }

        /// <summary>
        /// Gets or sets the user rating.
        /// </summary>
        /// <value>The user rating.</value>
        public double UserRating { get; set; }

        /// <summary>
        /// Gets or sets the website URL.
        /// </summary>
        /// <value>The website.</value>
        public Uri Website { get; set; }

        #endregion
    }
}
