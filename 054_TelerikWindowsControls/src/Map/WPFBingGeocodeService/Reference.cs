namespace Telerik.Windows.Controls.Map.WPFBingGeocodeService {
    /// <summary>
    /// Represents the authentication result.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AuthenticationResultCode", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum AuthenticationResultCode : int {
        /// <summary>
        /// No authentication result code is available.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        /// <summary>
        /// Specified key does not exist.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoCredentials = 1,
        
        /// <summary>
        /// Valid authentication key.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ValidCredentials = 2,
        
        /// <summary>
        /// Specified key is invalid.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidCredentials = 3,
        
        /// <summary>
        /// Specified key has expired.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CredentialsExpired = 4,
        
        /// <summary>
        /// Specified key is not authorized to perform this request.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAuthorized = 7,
    }
    
    /// <summary>
    /// Represents the level at which the result of a geocode or reverse geocode operation matches the input values.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Confidence", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum Confidence : int {
        /// <summary>
        /// The results match within a small distance of the user-defined location.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        High = 0,
        
        /// <summary>
        /// The results match within a moderate distance of the user-defined location.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Medium = 1,
        
        /// <summary>
        /// The results match within a large distance of the user-defined location.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 2,
    }
    
    /// <summary>
    /// Specifies the type of device to render the maps.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceType", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum DeviceType : int {
        /// <summary>
        /// Maps rendered for a desktop are best suited for browsers that support [X]HTML.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Desktop = 0,
        
        /// <summary>
        /// Maps rendered for a mobile device are best suited for browsers that support XHTML.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mobile = 1,
    }
    
    /// <summary>
    /// Represents the unit of distance for the result.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DistanceUnit", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum DistanceUnit : int {
        /// <summary>
        /// Kilometer
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Kilometer = 0,
        
        /// <summary>
        /// Mile
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mile = 1,
    }
    
    /// <summary>
    /// Represents the status of a service request status.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatusCode", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum ResponseStatusCode : int {
        /// <summary>
        /// The request was successful.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        /// <summary>
        /// The request was not constructed correctly.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BadRequest = 1,
        
        /// <summary>
        /// The server encountered an error while processing the request.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerError = 2,
    }
}
namespace Telerik.Windows.Controls.Map.WPFBingGeocodeService {
    /// <summary>
    /// ServiceContract for Geocode
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/geocode/contracts", ConfigurationName="WPFBingGeocodeService.IGeocodeService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface IGeocodeService {
        
        /// <summary>
        /// Methods return a collection of ranked results, each with a confidence rating, based on the input query info for forward geocoding requests
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(Telerik.Windows.Controls.Map.WPFBingGeocodeService.ResponseSummary), Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/GeocodeRes" +
            "ponseSummaryFault", Name="ResponseSummary", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
        [System.ServiceModel.OperationContractAttribute(Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Geocode", ReplyAction="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/GeocodeRes" +
            "ponse")]
        Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeResponse Geocode(Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeRequest request);
        
        /// <summary>
        /// Methods return a collection of ranked results, each with a confidence rating, based on the input query info for forward geocoding requests
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Geocode", ReplyAction="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/GeocodeRes" +
            "ponse")]
        System.IAsyncResult BeginGeocode(Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeRequest request, System.AsyncCallback callback, object asyncState);
        
        Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeResponse EndGeocode(System.IAsyncResult result);
        
        /// <summary>
        /// Methods return a collection of ranked results, each with a confidence rating, based on the input query info for reverse geocoding requests
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Revers" +
            "eGeocode", ReplyAction="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Revers" +
            "eGeocodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Telerik.Windows.Controls.Map.WPFBingGeocodeService.ResponseSummary), Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Revers" +
            "eGeocodeResponseSummaryFault", Name="ResponseSummary", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
        Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeResponse ReverseGeocode(Telerik.Windows.Controls.Map.WPFBingGeocodeService.ReverseGeocodeRequest request);
        
        /// <summary>
        /// Methods return a collection of ranked results, each with a confidence rating, based on the input query info for reverse geocoding requests
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Revers" +
            "eGeocode", ReplyAction="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Revers" +
            "eGeocodeResponse")]
        System.IAsyncResult BeginReverseGeocode(Telerik.Windows.Controls.Map.WPFBingGeocodeService.ReverseGeocodeRequest request, System.AsyncCallback callback, object asyncState);
        
        Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeResponse EndReverseGeocode(System.IAsyncResult result);
    }
}
