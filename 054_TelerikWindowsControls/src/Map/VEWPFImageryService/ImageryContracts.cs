namespace Telerik.Windows.Controls.Map.VEWPFImageryService
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>The key a request is made with.</summary>
    [DataContract(Name = "Credentials", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Credentials
    {
        /// <summary>
        /// Neither member is marked IsRequired, so a message without them leaves null; a null value
        /// is still written as a nil element because EmitDefaultValue stays true.
        /// </summary>
        [DataMember]
        public string ApplicationId { get; set; }

        [DataMember]
        public string Token { get; set; }
    }

    /// <summary>How the service runs a request.</summary>
    [DataContract(Name = "ExecutionOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ExecutionOptions
    {
        /// <summary>
        /// Written even when false, since EmitDefaultValue is left at its default.
        /// </summary>
        [DataMember]
        public bool SuppressFaults { get; set; }
    }

    /// <summary>A point on the earth.</summary>
    [DataContract(Name = "Location", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(UserLocation))]
    public class Location
    {
        /// <summary>
        /// Inside this namespace the name Location means this contract, not the map's own Location
        /// used by the projections. With no Order set, the serializer writes members
        /// alphabetically: Altitude, Latitude, Longitude.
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
        /// KnownType on Location lets a UserLocation arrive wherever a Location is declared; the
        /// serializer tells them apart by xsi:type.
        /// </summary>
        [DataMember]
        public Confidence Confidence { get; set; }
    }

    /// <summary>What the service knows of the user making a request.</summary>
    [DataContract(Name = "UserProfile", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserProfile
    {
        /// <summary>
        /// Typed UserLocation rather than Location, so a Confidence goes with the position.
        /// </summary>
        [DataMember]
        public UserLocation CurrentLocation { get; set; }

        [DataMember]
        public DeviceType DeviceType { get; set; }

        [DataMember]
        public string IPAddress { get; set; }
    }

    /// <summary>A shape on the map.</summary>
    [DataContract(Name = "ShapeBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(Rectangle))]
    public class ShapeBase
    {
    }

    /// <summary>A rectangle given by two corners.</summary>
    [DataContract(Name = "Rectangle", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Rectangle : ShapeBase
    {
        /// <summary>
        /// KnownType on ShapeBase is what lets this Rectangle be sent where a ShapeBase is
        /// declared.
        /// </summary>
        [DataMember]
        public Location Northeast { get; set; }

        [DataMember]
        public Location Southwest { get; set; }
    }

    /// <summary>A compass direction in degrees.</summary>
    [DataContract(Name = "Heading", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class Heading
    {
        [DataMember]
        public double Orientation { get; set; }
    }

    /// <summary>The copyright and status of a response.</summary>
    [DataContract(Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseSummary
    {
        /// <summary>
        /// FaultReason and TraceId stay null when the message lacks them, since no member here is
        /// required.
        /// </summary>
        [DataMember]
        public AuthenticationResultCode AuthenticationResultCode { get; set; }

        [DataMember]
        public string Copyright { get; set; }

        [DataMember]
        public string FaultReason { get; set; }

        [DataMember]
        public string TraceId { get; set; }
    }

    /// <summary>What every response holds.</summary>
    [DataContract(Name = "ResponseBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    [KnownType(typeof(ImageryMetadataResponse))]
    [KnownType(typeof(MapUriResponse))]
    public class ResponseBase
    {
        /// <summary>
        /// KnownType lists both response types so either can be read where a ResponseBase is
        /// declared; a new response type needs its own entry here.
        /// </summary>
        [DataMember]
        public Uri BrandLogoUri { get; set; }

        [DataMember]
        public ResponseSummary ResponseSummary { get; set; }
    }

    /// <summary>What imagery metadata is asked for.</summary>
    [DataContract(Name = "ImageryMetadataOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/imagery")]
    public class ImageryMetadataOptions
    {
        [DataMember]
        public Heading Heading { get; set; }

        [DataMember]
        public Location Location { get; set; }

        [DataMember]
        public bool ReturnImageryProviders { get; set; }

        [DataMember]
        public UriScheme UriScheme { get; set; }

        /// <summary>
        /// Nullable so a request can leave the zoom level out; null is written as a nil element.
        /// </summary>
        [DataMember]
        public int? ZoomLevel { get; set; }
    }

    /// <summary>Asks for the metadata (tile address format, zoom range) of a map style.</summary>
    [DataContract(Name = "ImageryMetadataRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/imagery")]
    public class ImageryMetadataRequest : RequestBase
    {
        [DataMember]
        public ImageryMetadataOptions Options { get; set; }

        [DataMember]
        public MapStyle Style { get; set; }
    }

    /// <summary>The metadata of a map style.</summary>
    [DataContract(Name = "ImageryMetadataResult", Namespace = "http://dev.virtualearth.net/webservices/v1/imagery")]
    [KnownType(typeof(ImageryMetadataBirdseyeResult))]
    public class ImageryMetadataResult : INotifyPropertyChanged
    {
        /// <summary>
        /// A plain event, not a DataMember, so it is never serialized.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the tile address format ({quadkey}, {subdomain}, {culture}, {token}).</summary>
        [DataMember]
        public string ImageUri { get; set; }

        /// <summary>
        /// Read together with ImageUri, whose format names a {subdomain} placeholder.
        /// </summary>
        [DataMember]
        public string[] ImageUriSubdomains { get; set; }

        [DataMember]
        public ImageryProvider[] ImageryProviders { get; set; }

        [DataMember]
        public RangeOfint ZoomRange { get; set; }

        /// <summary>
        /// The event is copied into a local first so a handler removed on another thread between
        /// the null check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>The metadata the service answers with.</summary>
    [DataContract(Name = "ImageryMetadataResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/imagery")]
    public class ImageryMetadataResponse : ResponseBase
    {
        /// <summary>
        /// A missing Results element leaves this null, not empty, so callers check both.
        /// </summary>
        [DataMember]
        public ImageryMetadataResult[] Results { get; set; }
    }

    /// <summary>Asks for the address of a map image.</summary>
    [DataContract(Name = "MapUriRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/imagery")]
    public class MapUriRequest : RequestBase
    {
        [DataMember]
        public Location Center { get; set; }
    }

    /// <summary>The address of a map image.</summary>
    [DataContract(Name = "MapUriResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/imagery")]
    public class MapUriResponse : ResponseBase
    {
        /// <summary>
        /// A plain string, not a Uri, so no parsing happens while the message is read.
        /// </summary>
        [DataMember]
        public string Uri { get; set; }
    }

    /// <summary>The imagery service's operations.</summary>
    [ServiceContract(Namespace = "http://dev.virtualearth.net/webservices/v1/imagery/contracts", ConfigurationName = "VEWPFImageryService.IImageryService")]
    public interface IImageryService
    {
        /// <summary>
        /// Blocking form; it shares its Action and ReplyAction with BeginGetImageryMetadata, so
        /// both send the same message.
        /// </summary>
        [OperationContract(Action = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetImageryMetadata", ReplyAction = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetImageryMetadataResponse")]
        ImageryMetadataResponse GetImageryMetadata(ImageryMetadataRequest request);

        /// <summary>
        /// AsyncPattern = true makes WCF pair this with EndGetImageryMetadata by name; the End
        /// method carries no OperationContract of its own.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetImageryMetadata", ReplyAction = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetImageryMetadataResponse")]
        IAsyncResult BeginGetImageryMetadata(ImageryMetadataRequest request, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Takes the IAsyncResult from the matching Begin call and returns the response, or throws
        /// the call's error.
        /// </summary>
        ImageryMetadataResponse EndGetImageryMetadata(IAsyncResult result);

        /// <summary>
        /// Same pairing as GetImageryMetadata: blocking form and Begin/End share one Action.
        /// </summary>
        [OperationContract(Action = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetMapUri", ReplyAction = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetMapUriResponse")]
        MapUriResponse GetMapUri(MapUriRequest request);

        [OperationContract(AsyncPattern = true, Action = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetMapUri", ReplyAction = "http://dev.virtualearth.net/webservices/v1/imagery/contracts/IImageryService/GetMapUriResponse")]
        IAsyncResult BeginGetMapUri(MapUriRequest request, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Must get the IAsyncResult from BeginGetMapUri on this same channel.
        /// </summary>
        MapUriResponse EndGetMapUri(IAsyncResult result);
    }
}
