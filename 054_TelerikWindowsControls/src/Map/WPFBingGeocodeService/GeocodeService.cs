/*
 * Declares the common request envelope for a geocode service. RequestBase gathers Credentials, a
 * Culture string, ExecutionOptions and a UserProfile, and Credentials and ExecutionOptions hold
 * the values inside two of those. Each class keeps unknown wire members in ExtensionData. Its
 * setters raise PropertyChanged only when the new value differs, comparing objects and strings by
 * reference and the bool by Equals.
 */
namespace Telerik.Windows.Controls.Map.WPFBingGeocodeService {
      
    /// <summary>
    /// The KnownType entries let the serializer accept GeocodeRequest and ReverseGeocodeRequest
    /// wherever a RequestBase is declared. Any other derived type needs its own entry here to pass
    /// through a RequestBase-typed member.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/common", Name="RequestBase")]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeRequest))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.ReverseGeocodeRequest))]
    public class RequestBase : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Preserves members the contract does not declare across a receive-and-resend cycle. It is
        /// excluded from formatter serialization.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// OptionalField: formatter deserialization leaves this null when the stream lacks it, as
        /// it does for the other optional reference fields below.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.Credentials CredentialsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CultureField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.ExecutionOptions ExecutionOptionsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.UserProfile UserProfileField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.Credentials Credentials {
            get {
                return this.CredentialsField;
            }
            set {
                // Reference comparison, so a new Credentials object with identical values still
                // raises Credentials, while changing a field on the held object raises nothing
                // here.
                if ((object.ReferenceEquals(this.CredentialsField, value) != true)) {
                    this.CredentialsField = value;
                    this.RaisePropertyChanged("Credentials");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Culture {
            get {
                return this.CultureField;
            }
            set {
                // Culture compares by reference; a different string instance with the same text
                // still raises the event.
                if ((object.ReferenceEquals(this.CultureField, value) != true)) {
                    this.CultureField = value;
                    this.RaisePropertyChanged("Culture");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.ExecutionOptions ExecutionOptions {
            get {
                return this.ExecutionOptionsField;
            }
            set {
                if ((object.ReferenceEquals(this.ExecutionOptionsField, value) != true)) {
                    this.ExecutionOptionsField = value;
                    this.RaisePropertyChanged("ExecutionOptions");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Telerik.Windows.Controls.Map.WPFBingGeocodeService.UserProfile UserProfile {
            get {
                return this.UserProfileField;
            }
            set {
                if ((object.ReferenceEquals(this.UserProfileField, value) != true)) {
                    this.UserProfileField = value;
                    this.RaisePropertyChanged("UserProfile");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Snapshots the handler before invoking it, so a concurrent unsubscribe cannot leave a
        /// null delegate between the check and the call.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Holds the ApplicationId and Token strings. Neither is checked here, so whatever is assigned,
    /// null included, is stored and sent as given.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/common", Name="Credentials")]
    public class Credentials : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ApplicationIdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TokenField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ApplicationId {
            get {
                return this.ApplicationIdField;
            }
            set {
                // Reassigning the same string instance raises nothing; a different instance with
                // the same text raises ApplicationId.
                if ((object.ReferenceEquals(this.ApplicationIdField, value) != true)) {
                    this.ApplicationIdField = value;
                    this.RaisePropertyChanged("ApplicationId");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Token {
            get {
                return this.TokenField;
            }
            set {
                // Same reference rule as ApplicationId: only a different instance raises Token.
                if ((object.ReferenceEquals(this.TokenField, value) != true)) {
                    this.TokenField = value;
                    this.RaisePropertyChanged("Token");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Wraps the single SuppressFaults flag, which stays false when absent from the wire.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/common", Name="ExecutionOptions")]
    public class ExecutionOptions : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SuppressFaultsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool SuppressFaults {
            get {
                return this.SuppressFaultsField;
            }
            set {
                // bool.Equals comparison: setting false over the default false raises no event,
                // and only a real flip raises SuppressFaults.
                if ((this.SuppressFaultsField.Equals(value) != true)) {
                    this.SuppressFaultsField = value;
                    this.RaisePropertyChanged("SuppressFaults");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same local-copy pattern as the other contracts; with no subscriber, the change passes
        /// unreported.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
