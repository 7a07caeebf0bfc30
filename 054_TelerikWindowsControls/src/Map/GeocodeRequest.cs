namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a Geocode request to a Geocode service.
    /// </summary>
    public class GeocodeRequest : RequestBase
    {
        /// <summary>
        /// Instantiates new instance of the <see cref="GeocodeRequest"/> class.
        /// </summary>
        public GeocodeRequest()
        {
            // Options is never null after construction unless reassigned, and SetOptions reads it
            // without a check.
            this.Options = new GeocodeOptions();
        }

        /// <summary>
        /// Gets or sets the address of the location to Geocode.
        /// </summary>
        public Address Address { get; set; }

        /// <summary>
        /// Gets or sets options for the query (e.g. the number of results limit.)
        /// If not specified default options will be used.
        /// <seealso cref="GeocodeOptions"/>
        /// </summary>
        public GeocodeOptions Options { get; set; }

        /// <summary>
        /// Gets or sets the query string to use for an unstructured Geocode request. 
        /// </summary>
        public string Query { get; set; }
    }
}
