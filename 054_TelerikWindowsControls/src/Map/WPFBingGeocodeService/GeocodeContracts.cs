/*
 * Data contracts for a SOAP geocode service, read and written by DataContractSerializer. A
 * GeocodeRequest (by Address or free-text Query, narrowed by GeocodeOptions) or a
 * ReverseGeocodeRequest (by Location) goes out, and a GeocodeResponse returns a ResponseSummary
 * and GeocodeResult matches, each with an Address, a best-view Rectangle and GeocodeLocation
 * points. Contracts under v1/common share names with the imagery contracts but are distinct CLR
 * types, so values cannot be passed between the two services' proxies. Collections are
 * ObservableCollection, so adding or removing items raises CollectionChanged.
 */
namespace Telerik.Windows.Controls.Map.WPFBingGeocodeService
{
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    /// <summary>A point on the earth.</summary>
    [DataContract(Name = "Location", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(UserLocation))]
    [KnownType(typeof(GeocodeLocation))]
    public class Location
    {
        /// <summary>
        /// KnownType for UserLocation and GeocodeLocation lets either subtype arrive where a
        /// Location is declared, identified by xsi:type.
        /// </summary>
        [DataMember]
        public double Altitude { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }
    }

    /// <summary>The user's location and how sure it is.</summary>
    [DataContract(Name = "UserLocation", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserLocation : Location
    {
        [DataMember]
        public Confidence Confidence { get; set; }
    }

    /// <summary>A location of a result and how it was worked out.</summary>
    [DataContract(Name = "GeocodeLocation", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class GeocodeLocation : Location
    {
        /// <summary>
        /// A free string; the contract puts no fixed set of values on it.
        /// </summary>
        [DataMember]
        public string CalculationMethod { get; set; }
    }

    /// <summary>What the service knows of the user making a request.</summary>
    [DataContract(Name = "UserProfile", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserProfile
    {
        [DataMember]
        public UserLocation CurrentLocation { get; set; }

        [DataMember]
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Unlike the imagery UserProfile, this one also carries a DistanceUnit.
        /// </summary>
        [DataMember]
        public DistanceUnit DistanceUnit { get; set; }

        [DataMember]
        public string IPAddress { get; set; }
    }

    /// <summary>A postal address.</summary>
    [DataContract(Name = "Address", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Address
    {
        /// <summary>
        /// Every member is optional to the serializer and written alphabetically; a request can
        /// fill only some of them.
        /// </summary>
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
        /// <summary>
        /// Same contract name and namespace as the imagery Rectangle, but this one derives from no
        /// ShapeBase.
        /// </summary>
        [DataMember]
        public Location Northeast { get; set; }

        [DataMember]
        public Location Southwest { get; set; }
    }

    /// <summary>A rule the results must pass.</summary>
    [DataContract(Name = "FilterBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(ConfidenceFilter))]
    public class FilterBase
    {
    }

    /// <summary>Keeps the results at least as sure as the given confidence.</summary>
    [DataContract(Name = "ConfidenceFilter", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ConfidenceFilter : FilterBase
    {
        /// <summary>
        /// Uses the Confidence enum, sent by member name, so its names must match the service's
        /// values.
        /// </summary>
        [DataMember]
        public Confidence MinimumConfidence { get; set; }
    }

    /// <summary>How many results a geocode request wants and which.</summary>
    [DataContract(Name = "GeocodeOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class GeocodeOptions
    {
        /// <summary>
        /// Null is written as a nil element; the contract itself puts no range on the count.
        /// </summary>
        [DataMember]
        public int? Count { get; set; }

        /// <summary>
        /// Holds FilterBase items; a ConfidenceFilter is written with its own xsi:type because
        /// FilterBase lists it as a KnownType, and any new filter type must be listed there too.
        /// </summary>
        [DataMember]
        public ObservableCollection<FilterBase> Filters { get; set; }
    }

    /// <summary>Finds the locations of an address or a free-text query.</summary>
    [DataContract(Name = "GeocodeRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class GeocodeRequest : RequestBase
    {
        /// <summary>
        /// Address and Query are both optional; nothing in the contract makes them exclusive.
        /// </summary>
        [DataMember]
        public Address Address { get; set; }

        [DataMember]
        public GeocodeOptions Options { get; set; }

        [DataMember]
        public string Query { get; set; }
    }

    /// <summary>Finds the addresses at a location.</summary>
    [DataContract(Name = "ReverseGeocodeRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class ReverseGeocodeRequest : RequestBase
    {
        [DataMember]
        public Location Location { get; set; }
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

        /// <summary>
        /// Only this ResponseSummary has StatusCode; the imagery one lacks it.
        /// </summary>
        [DataMember]
        public ResponseStatusCode StatusCode { get; set; }

        [DataMember]
        public string TraceId { get; set; }
    }

    /// <summary>What every response carries.</summary>
    [DataContract(Name = "ResponseBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(GeocodeResponse))]
    public class ResponseBase
    {
        [DataMember]
        public System.Uri BrandLogoUri { get; set; }

        [DataMember]
        public ResponseSummary ResponseSummary { get; set; }
    }

    /// <summary>One match of a geocode request.</summary>
    [DataContract(Name = "GeocodeResult", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class GeocodeResult
    {
        [DataMember]
        public Address Address { get; set; }

        /// <summary>
        /// Two corners, each a plain Location.
        /// </summary>
        [DataMember]
        public Rectangle BestView { get; set; }

        [DataMember]
        public Confidence Confidence { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string EntityType { get; set; }

        /// <summary>
        /// Items are GeocodeLocation, so each point can carry its CalculationMethod.
        /// </summary>
        [DataMember]
        public ObservableCollection<GeocodeLocation> Locations { get; set; }

        [DataMember]
        public ObservableCollection<string> MatchCodes { get; set; }
    }

    /// <summary>The matches of a geocode or reverse geocode request.</summary>
    [DataContract(Name = "GeocodeResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class GeocodeResponse : ResponseBase
    {
        /// <summary>
        /// A missing Results element leaves this null rather than an empty collection.
        /// </summary>
        [DataMember]
        public ObservableCollection<GeocodeResult> Results { get; set; }
    }
}
