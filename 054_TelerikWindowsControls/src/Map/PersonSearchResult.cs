namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a specialized kind of search result.
    /// </summary>
    public class PersonSearchResult : SearchResultBase
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public Address Address { get; set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>The phone number.</value>
        public string PhoneNumber { get; set; }

        #endregion
    }
}
