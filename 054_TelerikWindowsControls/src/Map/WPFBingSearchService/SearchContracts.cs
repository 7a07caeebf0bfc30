namespace Telerik.Windows.Controls.Map.WPFBingSearchService
{
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    /// <summary>A point on the earth.</summary>
    [DataContract(Name = "Location", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(GeocodeLocation))]
    public class Location
    {
        [DataMember]
        public double Altitude { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }
    }

    /// <summary>A location of a result and how it was worked out.</summary>
    [DataContract(Name = "GeocodeLocation", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class GeocodeLocation : Location
    {
        [DataMember]
        public string CalculationMethod { get; set; }
    }

    /// <summary>A postal address.</summary>
    [DataContract(Name = "Address", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Address
    {
        [DataMember]
        public string AddressLine { get; set; }

        [DataMember]
        public string AdminDistrict { get; set; }

        [DataMember]
        public string CountryRegion { get; set; }

        [DataMember]
        public string District { get; set; }

        [DataMember]
        public string FormattedAddress { get; set; }

        [DataMember]
        public string Locality { get; set; }

        [DataMember]
        public string PostalCode { get; set; }

        [DataMember]
        public string PostalTown { get; set; }
    }

    /// <summary>A bounding box given by its north-east and south-west corners.</summary>
    [DataContract(Name = "Rectangle", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Rectangle
    {
        [DataMember]
        public Location Northeast { get; set; }

        [DataMember]
        public Location Southwest { get; set; }
    }

    /// <summary>The status of a response.</summary>
    [DataContract(Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseSummary
    {
        [DataMember]
        public AuthenticationResultCode AuthenticationResultCode { get; set; }

        [DataMember]
        public string Copyright { get; set; }

        [DataMember]
        public string FaultReason { get; set; }

        [DataMember]
        public ResponseStatusCode StatusCode { get; set; }

        [DataMember]
        public string TraceId { get; set; }
    }

    /// <summary>What every response carries.</summary>
    [DataContract(Name = "ResponseBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseBase
    {
        [DataMember]
        public System.Uri BrandLogoUri { get; set; }

        [DataMember]
        public ResponseSummary ResponseSummary { get; set; }
    }

    /// <summary>Where a search result is and how sure that is.</summary>
    [DataContract(Name = "LocationData", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class LocationData
    {
        [DataMember]
        public Confidence Confidence { get; set; }

        [DataMember]
        public ObservableCollection<GeocodeLocation> Locations { get; set; }

        [DataMember]
        public ObservableCollection<string> MatchCodes { get; set; }
    }

    /// <summary>One match of a geocode request.</summary>
    [DataContract(Name = "GeocodeResult", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class GeocodeResult
    {
        [DataMember]
        public Address Address { get; set; }

        [DataMember]
        public Rectangle BestView { get; set; }

        [DataMember]
        public Confidence Confidence { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string EntityType { get; set; }

        [DataMember]
        public ObservableCollection<GeocodeLocation> Locations { get; set; }

        [DataMember]
        public ObservableCollection<string> MatchCodes { get; set; }
    }
}
