/*
 * Defines the data contracts that DataContractSerializer uses to write the search service's
 * request and read its reply. A SearchRequest carries a query string and SearchOptions, whose
 * Filters can hold a tree of FilterExpressionClause nodes over FilterExpression tests. A
 * SearchResponse carries result sets, each with a search region and results whose runtime type is
 * a business, community content or person result. Many members are declared as a base class:
 * Location, ShapeBase, FilterExpressionBase, SearchResultBase, RequestBase and ResponseBase. The
 * KnownType attributes on those bases are what let subclasses travel in their place, and a reader
 * must type-test to reach subclass data. The classes share contract names with the route service's
 * classes but are distinct CLR types.
 */
namespace Telerik.Windows.Controls.Map.WPFBingSearchService
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    /// <summary>A point on the earth.</summary>
    [DataContract(Name = "Location", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(GeocodeLocation))]
    [KnownType(typeof(UserLocation))]
    public class Location
    {
        /// <summary>
        /// A GeocodeLocation or UserLocation may stand wherever Location is declared, for example
        /// in Circle.Center or Polygon.Vertices. Test the runtime type before looking for
        /// CalculationMethod or Confidence.
        /// </summary>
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

    /// <summary>The user's location and how sure it is.</summary>
    [DataContract(Name = "UserLocation", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserLocation : Location
    {
        [DataMember]
        public Confidence Confidence { get; set; }
    }

    /// <summary>What the service knows of the user making a request.</summary>
    [DataContract(Name = "UserProfile", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserProfile
    {
        /// <summary>
        /// Declared as UserLocation, so a plain Location cannot be assigned here.
        /// </summary>
        [DataMember]
        public UserLocation CurrentLocation { get; set; }

        [DataMember]
        public DeviceType DeviceType { get; set; }

        [DataMember]
        public DistanceUnit DistanceUnit { get; set; }

        [DataMember]
        public string IPAddress { get; set; }
    }

    /// <summary>The key a request is made with.</summary>
    [DataContract(Name = "Credentials", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Credentials
    {
        [DataMember]
        public string ApplicationId { get; set; }

        [DataMember]
        public string Token { get; set; }
    }

    /// <summary>What every request carries.</summary>
    [DataContract(Name = "RequestBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(SearchRequest))]
    public class RequestBase
    {
        /// <summary>
        /// The KnownType attribute lets SearchRequest be written where RequestBase is declared.
        /// </summary>
        [DataMember]
        public Credentials Credentials { get; set; }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public UserProfile UserProfile { get; set; }
    }

    /// <summary>A postal address.</summary>
    [DataContract(Name = "Address", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Address
    {
        /// <summary>
        /// Every part is an optional string. No logic here builds FormattedAddress from the other
        /// parts or checks that it agrees with them.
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

    /// <summary>An area on the earth.</summary>
    [DataContract(Name = "ShapeBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(Circle))]
    [KnownType(typeof(Polygon))]
    [KnownType(typeof(Rectangle))]
    public class ShapeBase
    {
    }

    /// <summary>A circle around a center, its radius in the request's distance unit.</summary>
    [DataContract(Name = "Circle", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Circle : ShapeBase
    {
        /// <summary>
        /// ShapeBase has no members of its own, so all of a shape's data lives in the subclass.
        /// Code reading SearchRegion.BoundingArea tests the type, for example: if (area is Circle
        /// c) then read c.Center and c.Radius.
        /// </summary>
        [DataMember]
        public Location Center { get; set; }

        [DataMember]
        public double Radius { get; set; }
    }

    /// <summary>A polygon given by its vertices.</summary>
    [DataContract(Name = "Polygon", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Polygon : ShapeBase
    {
        /// <summary>
        /// Vertices are written in collection order, and the property is null until a collection is
        /// assigned.
        /// </summary>
        [DataMember]
        public ObservableCollection<Location> Vertices { get; set; }
    }

    /// <summary>A bounding box given by its north-east and south-west corners.</summary>
    [DataContract(Name = "Rectangle", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Rectangle : ShapeBase
    {
        /// <summary>
        /// This Rectangle derives from ShapeBase so it can serve as a SearchRegion bounding area,
        /// unlike the Rectangle in the route namespace.
        /// </summary>
        [DataMember]
        public Location Northeast { get; set; }

        [DataMember]
        public Location Southwest { get; set; }
    }

    /// <summary>The status of a response.</summary>
    [DataContract(Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseSummary
    {
        /// <summary>
        /// Has the same contract as the route service's ResponseSummary, but as a separate CLR type
        /// it cannot be assigned to that one.
        /// </summary>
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
    [KnownType(typeof(SearchResponse))]
    public class ResponseBase
    {
        /// <summary>
        /// The KnownType attribute lets SearchResponse be read where ResponseBase is declared.
        /// </summary>
        [DataMember]
        public System.Uri BrandLogoUri { get; set; }

        [DataMember]
        public ResponseSummary ResponseSummary { get; set; }
    }

    /// <summary>Where a search result is and how sure that is.</summary>
    [DataContract(Name = "LocationData", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class LocationData
    {
        /// <summary>
        /// Has the same three fields as in GeocodeResult, but under the search contract namespace
        /// rather than the common one, so the two classes do not substitute for each other.
        /// </summary>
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

        /// <summary>
        /// Locations holds GeocodeLocation items, so each one carries its CalculationMethod along
        /// with the coordinates.
        /// </summary>
        [DataMember]
        public ObservableCollection<GeocodeLocation> Locations { get; set; }

        [DataMember]
        public ObservableCollection<string> MatchCodes { get; set; }
    }

    /// <summary>A test of one property of the results.</summary>
    [DataContract(Name = "FilterExpressionBase", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    [KnownType(typeof(FilterExpression))]
    [KnownType(typeof(FilterExpressionClause))]
    public class FilterExpressionBase
    {
    }

    /// <summary>Compares the property with the value.</summary>
    [DataContract(Name = "FilterExpression", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class FilterExpression : FilterExpressionBase
    {
        [DataMember]
        public CompareOperator CompareOperator { get; set; }

        /// <summary>
        /// Declared as object, so the serializer records the runtime type with the value.
        /// Primitives such as int or string go through, but a type the serializer does not know
        /// fails to serialize.
        /// </summary>
        [DataMember]
        public object FilterValue { get; set; }

        [DataMember]
        public int PropertyId { get; set; }
    }

    /// <summary>Tests joined by a logical operator.</summary>
    [DataContract(Name = "FilterExpressionClause", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class FilterExpressionClause : FilterExpressionBase
    {
        /// <summary>
        /// Holds FilterExpressionBase items, so clauses can nest. For example, A and (B or C)
        /// becomes an outer clause whose operator joins A with an inner clause that joins B and C.
        /// </summary>
        [DataMember]
        public ObservableCollection<FilterExpressionBase> Expressions { get; set; }

        [DataMember]
        public LogicalOperator LogicalOperator { get; set; }
    }

    /// <summary>How a search is run and its results ordered.</summary>
    [DataContract(Name = "SearchOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class SearchOptions
    {
        /// <summary>
        /// Value-type options left unset are still sent, as false or 0. Null members, such as
        /// Filters, are written as nil elements, because EmitDefaultValue is never turned off.
        /// </summary>
        [DataMember]
        public bool AutocorrectQuery { get; set; }

        [DataMember]
        public int Count { get; set; }

        /// <summary>
        /// Holds the root of the filter tree: either a single FilterExpression or a
        /// FilterExpressionClause.
        /// </summary>
        [DataMember]
        public FilterExpressionBase Filters { get; set; }

        [DataMember]
        public ListingType ListingType { get; set; }

        [DataMember]
        public bool ParseOnly { get; set; }

        [DataMember]
        public double Radius { get; set; }

        [DataMember]
        public SortOrder SortOrder { get; set; }

        [DataMember]
        public int StartingIndex { get; set; }
    }

    /// <summary>A search for what the query names.</summary>
    [DataContract(Name = "SearchRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class SearchRequest : RequestBase
    {
        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public SearchOptions SearchOptions { get; set; }
    }

    /// <summary>A category of a business.</summary>
    [DataContract(Name = "Category", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class Category
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>The properties a business has for one of its categories.</summary>
    [DataContract(Name = "CategorySpecificPropertySet", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class CategorySpecificPropertySet
    {
        [DataMember]
        public string CategoryName { get; set; }

        /// <summary>
        /// Values are object, so the runtime type of each value is resolved the same way as
        /// FilterExpression.FilterValue.
        /// </summary>
        [DataMember]
        public Dictionary<string, object> Properties { get; set; }
    }

    /// <summary>A neighborhood of a city.</summary>
    [DataContract(Name = "Neighborhood", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class Neighborhood
    {
        [DataMember]
        public string City { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>What every search result carries.</summary>
    [DataContract(Name = "SearchResultBase", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    [KnownType(typeof(BusinessSearchResult))]
    [KnownType(typeof(CommunityContentSearchResult))]
    [KnownType(typeof(PersonSearchResult))]
    public class SearchResultBase
    {
        /// <summary>
        /// Results collections are declared with this base type, and the KnownType attributes let
        /// each item arrive as a business, community content or person result.
        /// </summary>
        [DataMember]
        public double Distance { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public LocationData LocationData { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>A business found.</summary>
    [DataContract(Name = "BusinessSearchResult", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class BusinessSearchResult : SearchResultBase
    {
        [DataMember]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [DataMember]
        public Address Address { get; set; }

        [DataMember]
        public ObservableCollection<Category> Categories { get; set; }

        /// <summary>
        /// The serializer reads this dictionary as a list of key/value entries keyed by int. Each
        /// value names its category in CategoryName.
        /// </summary>
        [DataMember]
        public Dictionary<int, CategorySpecificPropertySet> CategorySpecificProperties { get; set; }

        [DataMember]
        public ObservableCollection<Neighborhood> Neighborhoods { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public int RatingCount { get; set; }

        [DataMember]
        public int ReviewCount { get; set; }

        [DataMember]
        public double UserRating { get; set; }

        [DataMember]
        public System.Uri Website { get; set; }
    }

    /// <summary>A community content entry found.</summary>
    [DataContract(Name = "CommunityContentSearchResult", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class CommunityContentSearchResult : SearchResultBase
    {
        [DataMember]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [DataMember]
        public string Description { get; set; }
    }

    /// <summary>A person found.</summary>
    [DataContract(Name = "PersonSearchResult", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class PersonSearchResult : SearchResultBase
    {
        [DataMember]
        public Address Address { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }
    }

    /// <summary>The area a search ran in.</summary>
    [DataContract(Name = "SearchRegion", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class SearchRegion
    {
        /// <summary>
        /// Declared as ShapeBase, so the area arrives as a Circle, Polygon or Rectangle and must be
        /// type-tested before its fields are read.
        /// </summary>
        [DataMember]
        public ShapeBase BoundingArea { get; set; }

        /// <summary>
        /// Despite its name, this property holds a whole GeocodeResult (address, best view,
        /// locations), not a GeocodeLocation.
        /// </summary>
        [DataMember]
        public GeocodeResult GeocodeLocation { get; set; }

        [DataMember]
        public string Source { get; set; }
    }

    /// <summary>The results found in one search region, and the regions the query may have meant instead.</summary>
    [DataContract(Name = "SearchResultSet", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class SearchResultSet
    {
        /// <summary>
        /// Each alternate region has the same shape as SearchRegion, so it can be shown or searched
        /// again in the same way.
        /// </summary>
        [DataMember]
        public ObservableCollection<SearchRegion> AlternateSearchRegions { get; set; }

        /// <summary>
        /// Items must be type-tested, for example: if (r is BusinessSearchResult b) then read
        /// b.PhoneNumber. Name, Distance and LocationData can be read on any item.
        /// </summary>
        [DataMember]
        public ObservableCollection<SearchResultBase> Results { get; set; }

        [DataMember]
        public SearchRegion SearchRegion { get; set; }
    }

    /// <summary>The response of a search.</summary>
    [DataContract(Name = "SearchResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/search")]
    public class SearchResponse : ResponseBase
    {
        /// <summary>
        /// A set of results for each search region. The collection is null when the reply holds no
        /// result sets, so check it before iterating.
        /// </summary>
        [DataMember]
        public ObservableCollection<SearchResultSet> ResultSets { get; set; }
    }
}
