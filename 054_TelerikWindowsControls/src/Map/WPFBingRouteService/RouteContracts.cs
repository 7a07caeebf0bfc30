/*
 * Defines the data contracts that DataContractSerializer uses to write the route service's
 * requests and read its replies. A request starts from RequestBase, which carries credentials,
 * culture and user profile. RouteRequest adds waypoints and options, and MajorRoutesRequest adds a
 * destination and options. A reply starts from ResponseBase, which carries a ResponseSummary, and
 * holds RouteResult trees of legs, itinerary items, summaries and path points. The classes are
 * only auto-properties, so every member starts null, zero or false until set or read from the
 * wire. Each class's contract Name and Namespace, and each [DataMember] property name, become XML
 * names that must match the service's schema, so renaming any of them breaks the exchange.
 */
namespace Telerik.Windows.Controls.Map.WPFBingRouteService
{
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    /// <summary>The status of a response.</summary>
    [DataContract(Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseSummary
    {
        /// <summary>
        /// [DataMember] is given no Order, so the serializer writes members in alphabetical order
        /// of their names, whatever their order in the source.
        /// </summary>
        [DataMember]
        public AuthenticationResultCode AuthenticationResultCode { get; set; }

        [DataMember]
        public string Copyright { get; set; }

        /// <summary>
        /// This class is also the fault detail type that IRouteService declares, so a failed call
        /// can report through these same fields.
        /// </summary>
        [DataMember]
        public string FaultReason { get; set; }

        [DataMember]
        public ResponseStatusCode StatusCode { get; set; }

        [DataMember]
        public string TraceId { get; set; }
    }

    /// <summary>What every response carries.</summary>
    [DataContract(Name = "ResponseBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(RouteResponse))]
    [KnownType(typeof(MajorRoutesResponse))]
    public class ResponseBase
    {
        /// <summary>
        /// The KnownType attributes on this class let RouteResponse and MajorRoutesResponse be read
        /// where ResponseBase is declared. A new response subclass needs its own KnownType here.
        /// </summary>
        [DataMember]
        public System.Uri BrandLogoUri { get; set; }

        /// <summary>
        /// Null until a reply is read into it, so test it for null before reading the status.
        /// </summary>
        [DataMember]
        public ResponseSummary ResponseSummary { get; set; }
    }

    /// <summary>A point on the earth.</summary>
    [DataContract(Name = "Location", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(UserLocation))]
    public class Location
    {
        /// <summary>
        /// The class checks no range: a latitude or longitude is sent exactly as set. The KnownType
        /// attribute lets a UserLocation be written wherever Location is declared.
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
        /// <summary>
        /// Kept as a subclass so UserProfile.CurrentLocation can pair the coordinates with a
        /// confidence.
        /// </summary>
        [DataMember]
        public Confidence Confidence { get; set; }
    }

    /// <summary>What the service knows of the user making a request.</summary>
    [DataContract(Name = "UserProfile", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserProfile
    {
        /// <summary>
        /// Declared as UserLocation rather than Location, so the confidence goes with it.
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

    /// <summary>A bounding box given by its north-east and south-west corners.</summary>
    [DataContract(Name = "Rectangle", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Rectangle
    {
        /// <summary>
        /// Unlike the Rectangle in the search namespace, this one derives from nothing. Types here
        /// share contract names with the search service's types but are separate CLR types, so
        /// moving a value between them means copying it field by field.
        /// </summary>
        [DataMember]
        public Location Northeast { get; set; }

        [DataMember]
        public Location Southwest { get; set; }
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
    [KnownType(typeof(RouteRequest))]
    [KnownType(typeof(MajorRoutesRequest))]
    public class RequestBase
    {
        /// <summary>
        /// The KnownType attributes let RouteRequest and MajorRoutesRequest be written where
        /// RequestBase is declared.
        /// </summary>
        [DataMember]
        public Credentials Credentials { get; set; }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public UserProfile UserProfile { get; set; }
    }

    /// <summary>A stop of a route.</summary>
    [DataContract(Name = "Waypoint", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class Waypoint
    {
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// A waypoint is sent with whatever Description and Location it holds; neither is required
        /// by this class.
        /// </summary>
        [DataMember]
        public Location Location { get; set; }
    }

    /// <summary>How a route is worked out.</summary>
    [DataContract(Name = "RouteOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RouteOptions
    {
        /// <summary>
        /// An enum property that is never set keeps its default zero value and is still written.
        /// </summary>
        [DataMember]
        public TravelMode Mode { get; set; }

        [DataMember]
        public RouteOptimization Optimization { get; set; }

        [DataMember]
        public RoutePathType RoutePathType { get; set; }

        [DataMember]
        public TrafficUsage TrafficUsage { get; set; }
    }

    /// <summary>How routes from the major roads are worked out.</summary>
    [DataContract(Name = "MajorRoutesOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class MajorRoutesOptions : RouteOptions
    {
        /// <summary>
        /// A bool, so it is false, and is still sent, unless set.
        /// </summary>
        [DataMember]
        public bool ReturnRoutes { get; set; }
    }

    /// <summary>A route through the waypoints.</summary>
    [DataContract(Name = "RouteRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RouteRequest : RequestBase
    {
        /// <summary>
        /// Declared as RouteOptions, unlike MajorRoutesRequest.Options.
        /// </summary>
        [DataMember]
        public RouteOptions Options { get; set; }

        /// <summary>
        /// Written in collection order. The property has no initializer, so a new request holds
        /// null here until a collection is assigned.
        /// </summary>
        [DataMember]
        public ObservableCollection<Waypoint> Waypoints { get; set; }
    }

    /// <summary>Routes to the destination from the major roads around it.</summary>
    [DataContract(Name = "MajorRoutesRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class MajorRoutesRequest : RequestBase
    {
        /// <summary>
        /// A single destination, where RouteRequest takes an ordered collection of waypoints.
        /// </summary>
        [DataMember]
        public Waypoint Destination { get; set; }

        /// <summary>
        /// Typed as MajorRoutesOptions so that ReturnRoutes is carried along with the base route
        /// options.
        /// </summary>
        [DataMember]
        public MajorRoutesOptions Options { get; set; }
    }

    /// <summary>The extent, distance and time of a route or of a part of it.</summary>
    [DataContract(Name = "RouteSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RouteSummary
    {
        /// <summary>
        /// The same summary type serves a whole RouteResult, each RouteLeg and each ItineraryItem.
        /// </summary>
        [DataMember]
        public Rectangle BoundingRectangle { get; set; }

        [DataMember]
        public double Distance { get; set; }

        /// <summary>
        /// Whole seconds as a long: for example, TimeSpan.FromSeconds(5400) gives 1 hour 30
        /// minutes.
        /// </summary>
        [DataMember]
        public long TimeInSeconds { get; set; }
    }

    /// <summary>A hint given with an itinerary step.</summary>
    [DataContract(Name = "ItineraryItemHint", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class ItineraryItemHint
    {
        [DataMember]
        public ItineraryItemHintType HintType { get; set; }

        [DataMember]
        public string Text { get; set; }
    }

    /// <summary>A warning given with an itinerary step.</summary>
    [DataContract(Name = "ItineraryItemWarning", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class ItineraryItemWarning
    {
        [DataMember]
        public ItineraryWarningSeverity Severity { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public ItineraryWarningType WarningType { get; set; }
    }

    /// <summary>One step of the directions.</summary>
    [DataContract(Name = "ItineraryItem", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class ItineraryItem
    {
        [DataMember]
        public string CompassDirection { get; set; }

        /// <summary>
        /// Hints and Warnings are collections that stay null when nothing was read into them, so
        /// check them before enumerating.
        /// </summary>
        [DataMember]
        public ObservableCollection<ItineraryItemHint> Hints { get; set; }

        [DataMember]
        public Location Location { get; set; }

        [DataMember]
        public ManeuverType ManeuverType { get; set; }

        [DataMember]
        public RouteSummary Summary { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public ObservableCollection<ItineraryItemWarning> Warnings { get; set; }
    }

    /// <summary>The part of a route between two waypoints.</summary>
    [DataContract(Name = "RouteLeg", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RouteLeg
    {
        /// <summary>
        /// Both ends are plain Location objects and may be null on a reply that omits them.
        /// </summary>
        [DataMember]
        public Location ActualEnd { get; set; }

        [DataMember]
        public Location ActualStart { get; set; }

        [DataMember]
        public ObservableCollection<ItineraryItem> Itinerary { get; set; }

        [DataMember]
        public RouteSummary Summary { get; set; }
    }

    /// <summary>The points of the route's line.</summary>
    [DataContract(Name = "RoutePath", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RoutePath
    {
        /// <summary>
        /// Written and read in order, so the line's point sequence is kept as the collection order.
        /// </summary>
        [DataMember]
        public ObservableCollection<Location> Points { get; set; }
    }

    /// <summary>A route: its legs, line and summary.</summary>
    [DataContract(Name = "RouteResult", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RouteResult
    {
        /// <summary>
        /// Each leg carries its own itinerary and summary, next to the route-wide Summary below.
        /// </summary>
        [DataMember]
        public ObservableCollection<RouteLeg> Legs { get; set; }

        [DataMember]
        public RoutePath RoutePath { get; set; }

        [DataMember]
        public RouteSummary Summary { get; set; }
    }

    /// <summary>The route of a route request.</summary>
    [DataContract(Name = "RouteResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class RouteResponse : ResponseBase
    {
        /// <summary>
        /// Null if the reply held no result, so check it before walking legs or path.
        /// </summary>
        [DataMember]
        public RouteResult Result { get; set; }
    }

    /// <summary>The routes and starting points of a major routes request.</summary>
    [DataContract(Name = "MajorRoutesResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/route")]
    public class MajorRoutesResponse : ResponseBase
    {
        /// <summary>
        /// Routes and StartingPoints are two separate collections; nothing in this class links an
        /// item of one to an item of the other.
        /// </summary>
        [DataMember]
        public ObservableCollection<RouteResult> Routes { get; set; }

        [DataMember]
        public ObservableCollection<Waypoint> StartingPoints { get; set; }
    }
}
