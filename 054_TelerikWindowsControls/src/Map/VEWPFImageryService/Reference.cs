namespace Telerik.Windows.Controls.Map.VEWPFImageryService {
    /// <summary>
    /// Represents the authentication result.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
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
    /// Specifies the map style to use when rendering the critical traffic map.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MapStyle", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum MapStyle : int {
        /// <summary>
        /// A road map
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Road = 0,
        
        /// <summary>
        /// An aerial imagewith no labels
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Aerial = 1,
        
        /// <summary>
        /// An aerial image with road labels
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AerialWithLabels = 2,
        
        /// <summary>
        /// An oblique high-resolution bird's eye image with no labels
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Birdseye = 3,
        
        /// <summary>
        /// An oblique high-resolution bird's eye image with road labels
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BirdseyeWithLabels = 4,
        
        /// <summary>
        /// A road map V0
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Road_v0 = 5,
        
        /// <summary>
        /// An aerial image with road labels V0
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AerialWithLabels_v0 = 6,
        
        /// <summary>
        /// An oblique high-resolution bird's eye image with road labels V0
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BirdseyeWithLabels_v0 = 7,
        
        /// <summary>
        /// A road map V1
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Road_v1 = 8,
        
        /// <summary>
        /// An aerial image with road labels V1
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AerialWithLabels_v1 = 9,
        
        /// <summary>
        /// An oblique high-resolution bird's eye image with road labels V1
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BirdseyeWithLabels_v1 = 10,
    }
    
    /// <summary>
    /// Specifies the protocol or Uri scheme.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UriScheme", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    public enum UriScheme : int {
        /// <summary>
        /// The HTTP protocol.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Http = 0,
        
        /// <summary>
        /// The HTTPS protocol.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Https = 1,
    }
}
