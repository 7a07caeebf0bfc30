namespace Telerik.Windows.Controls.Map.WPFBingRouteService {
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
}
