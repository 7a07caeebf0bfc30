namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents an address for a map's location.
    /// </summary>
    public class Address
    {
        /// <summary>
        /// Gets or sets the address line.
        /// </summary>
        /// <value>The address line.</value>
        public string AddressLine { get; set; }

        /// <summary>
        /// Gets or sets the name of the admin district.
        /// </summary>
        /// <value>The name of the admin district.</value>
        public string AdminDistrict { get; set; }

        /// <summary>
        /// Gets or sets the name of the country region.
        /// </summary>
        /// <value>The name of the country region.</value>
        public string CountryRegion { get; set; }

        /// <summary>
        /// Gets or sets the name of the district.
        /// </summary>
        /// <value>The name of the district.</value>
        public string District { get; set; }

        /// <summary>
        /// Gets or sets the formatted address.
        /// </summary>
        /// <value>The formatted address.</value>
        public string FormattedAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the locality.
        /// </summary>
        /// <value>The name of the locality.</value>
        public string Locality { get; set; }

        /// <summary>
        /// Gets or sets the postal code.
        /// </summary>
        /// <value>The postal code.</value>
        public string PostalCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the postal town.
        /// </summary>
        /// <value>The name of the postal town.</value>
        public string PostalTown { get; set; }
    }
}
