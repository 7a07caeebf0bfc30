namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a Geocode response from a GeocodeService.
    /// </summary>
    public class GeocodeResponse : ResponseBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeocodeResponse"/> class.
        /// </summary>
        public GeocodeResponse()
        {
            // Results is created empty here, so error responses still expose an empty collection.
            this.Results = new GeocodeResultCollection();
        }

        /// <summary>
        /// Gets the Geocode results.
        /// </summary>
        /// <value>The results.</value>
        public GeocodeResultCollection Results { get; private set; }
    }
}
