/*
 * Defines the data contracts and the client proxy for an imagery web service. RangeOfint,
 * ImageryMetadataBirdseyeResult, ImageryProvider and CoverageArea carry values across the wire,
 * and each setter raises PropertyChanged only when the new value differs from the stored one.
 * ImageryServiceClient exposes GetImageryMetadata and GetMapUri in three forms each: a blocking
 * call, a Begin/End pair, and an event-based Async method. The Async path runs through
 * ClientBase.InvokeAsync, which starts the call with the private OnBegin delegate and unpacks the
 * reply with the OnEnd delegate into a one-element object array. It then hands that array to the
 * OnCompleted callback, which wraps it in a typed CompletedEventArgs for the public event.
 */
namespace Telerik.Windows.Controls.Map.VEWPFImageryService {
    /// <summary>
    /// Integer range with From and To bounds, used as the ZoomRange of a CoverageArea. Each bound
    /// is stored on its own, and the class keeps no ordering between From and To.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/common", Name="RangeOfint")]
    public class RangeOfint : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds wire members this contract does not declare, so they survive a read-then-write
        /// round trip through the data contract serializer. NonSerialized keeps it out of formatter
        /// output for the [Serializable] path.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// OptionalField lets formatter deserialization succeed when the stream lacks this field,
        /// leaving it at 0.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FromField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ToField;
        
        /// <summary>
        /// Hidden from property browsers, since it holds serializer state rather than range data.
        /// </summary>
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
        public int From {
            get {
                return this.FromField;
            }
            set {
                // Value-type comparison: writing 5 over a stored 5 stores nothing and raises no
                // event, while writing 6 stores it and raises From.
                if ((this.FromField.Equals(value) != true)) {
                    this.FromField = value;
                    this.RaisePropertyChanged("From");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int To {
            get {
                return this.ToField;
            }
            set {
                if ((this.ToField.Equals(value) != true)) {
                    this.ToField = value;
                    this.RaisePropertyChanged("To");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Copies the handler into a local before the null check, so a subscriber removing itself
        /// on another thread between the check and the call cannot cause a null invocation. With no
        /// subscribers, the change goes unreported.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Adds a Heading and TilesX and TilesY counts to ImageryMetadataResult. RaisePropertyChanged
    /// is not declared here, so these setters notify through the member inherited from the base
    /// class.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/imagery", Name="ImageryMetadataBird" +
        "seyeResult")]
    public class ImageryMetadataBirdseyeResult : ImageryMetadataResult {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.VEWPFImageryService.Heading HeadingField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TilesXField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TilesYField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.Heading Heading {
            get {
                return this.HeadingField;
            }
            set {
                // Reference comparison: a different Heading instance with equal contents still
                // raises Heading, while mutating the stored instance in place raises nothing here.
                if ((object.ReferenceEquals(this.HeadingField, value) != true)) {
                    this.HeadingField = value;
                    this.RaisePropertyChanged("Heading");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int TilesX {
            get {
                return this.TilesXField;
            }
            set {
                // No range check is made, so zero or negative counts are stored as given and only
                // unchanged values are skipped.
                if ((this.TilesXField.Equals(value) != true)) {
                    this.TilesXField = value;
                    this.RaisePropertyChanged("TilesX");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int TilesY {
            get {
                return this.TilesYField;
            }
            set {
                if ((this.TilesYField.Equals(value) != true)) {
                    this.TilesYField = value;
                    this.RaisePropertyChanged("TilesY");
                }
            }
        }
    }
    
    /// <summary>
    /// Pairs an Attribution string with an array of CoverageArea entries, each carrying a bounding
    /// rectangle and a zoom range.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/imagery", Name="ImageryProvider")]
    public class ImageryProvider : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AttributionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.VEWPFImageryService.CoverageArea[] CoverageAreasField;
        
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
        public string Attribution {
            get {
                return this.AttributionField;
            }
            set {
                // Strings compare by reference here, so assigning a new string with the same text
                // still raises Attribution.
                if ((object.ReferenceEquals(this.AttributionField, value) != true)) {
                    this.AttributionField = value;
                    this.RaisePropertyChanged("Attribution");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.CoverageArea[] CoverageAreas {
            get {
                return this.CoverageAreasField;
            }
            set {
                // Only replacing the array raises CoverageAreas. Writing into an element of the
                // current array does not, so code that edits the array in place must assign a new
                // array for listeners to hear of it.
                if ((object.ReferenceEquals(this.CoverageAreasField, value) != true)) {
                    this.CoverageAreasField = value;
                    this.RaisePropertyChanged("CoverageAreas");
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
    /// Joins a BoundingRectangle with a RangeOfint ZoomRange. Both are references and stay null
    /// when the wire omits them.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/imagery", Name="CoverageArea")]
    public class CoverageArea : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.VEWPFImageryService.Rectangle BoundingRectangleField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::Telerik.Windows.Controls.Map.VEWPFImageryService.RangeOfint ZoomRangeField;
        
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
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.Rectangle BoundingRectangle {
            get {
                return this.BoundingRectangleField;
            }
            set {
                if ((object.ReferenceEquals(this.BoundingRectangleField, value) != true)) {
                    this.BoundingRectangleField = value;
                    this.RaisePropertyChanged("BoundingRectangle");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.RangeOfint ZoomRange {
            get {
                return this.ZoomRangeField;
            }
            set {
                // Replacing ZoomRange raises ZoomRange here, but changing From or To on the held
                // RangeOfint raises only that object's own PropertyChanged, not this one.
                if ((object.ReferenceEquals(this.ZoomRangeField, value) != true)) {
                    this.ZoomRangeField = value;
                    this.RaisePropertyChanged("ZoomRange");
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
    /// Carries the outcome of GetImageryMetadataAsync to GetImageryMetadataCompleted subscribers.
    /// The results array comes from OnEndGetImageryMetadata and holds one element, the response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetImageryMetadataCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Kept untyped as the InvokeAsync pipeline delivers it; Result casts its first element.
        /// </summary>
        private object[] results;
        
        public GetImageryMetadataCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataResponse Result {
            get {
                // The inherited check throws first when the call failed (a
                // TargetInvocationException wrapping Error) or was cancelled
                // (InvalidOperationException), so results[0] is read only after success.
                this.RaiseExceptionIfNecessary();
                return ((global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataResponse)(this.results[0]));
            }
        }
    }
    
    /// <summary>
    /// Same shape as GetImageryMetadataCompletedEventArgs, carrying the MapUriResponse that
    /// OnEndGetMapUri placed at index 0.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetMapUriCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetMapUriCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriResponse)(this.results[0]));
            }
        }
    }
    
    /// <summary>
    /// Proxy over IImageryService. Every blocking and Begin/End call goes straight to base.Channel,
    /// obtained by ClientBase from the endpoint the constructor selected.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ImageryServiceClient : global::System.ServiceModel.ClientBase<global::Telerik.Windows.Controls.Map.VEWPFImageryService.IImageryService>, global::Telerik.Windows.Controls.Map.VEWPFImageryService.IImageryService {
        
        /// <summary>
        /// Cached delegates for the event-based GetImageryMetadata path, created on the first
        /// GetImageryMetadataAsync call and reused by every later one.
        /// </summary>
        private BeginOperationDelegate onBeginGetImageryMetadataDelegate;
        
        private EndOperationDelegate onEndGetImageryMetadataDelegate;
        
        private global::System.Threading.SendOrPostCallback onGetImageryMetadataCompletedDelegate;
        
        /// <summary>
        /// Separate cached delegates for GetMapUriAsync, so the two operations never share
        /// callbacks.
        /// </summary>
        private BeginOperationDelegate onBeginGetMapUriDelegate;
        
        private EndOperationDelegate onEndGetMapUriDelegate;
        
        private global::System.Threading.SendOrPostCallback onGetMapUriCompletedDelegate;
        
        /// <summary>
        /// Raised once per GetImageryMetadataAsync call, through the synchronization context
        /// captured when that call started, which on a UI thread means the UI thread.
        /// </summary>
        public event System.EventHandler<GetImageryMetadataCompletedEventArgs> GetImageryMetadataCompleted;
        
        public event System.EventHandler<GetMapUriCompletedEventArgs> GetMapUriCompleted;
        
        /// <summary>
        /// Reads the endpoint for IImageryService from the application configuration.
        /// </summary>
        public ImageryServiceClient() {
        }
        
        public ImageryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ImageryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ImageryServiceClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the endpoint in code from the binding and address alone, with no configuration
        /// lookup.
        /// </summary>
        public ImageryServiceClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Blocks the calling thread until the service replies or the channel faults; a fault
        /// surfaces here as an exception.
        /// </summary>
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataResponse GetImageryMetadata(global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataRequest request) {
            return base.Channel.GetImageryMetadata(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::System.IAsyncResult BeginGetImageryMetadata(global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataRequest request, System.AsyncCallback callback, object asyncState) {
            // For callers managing IAsyncResult themselves: each Begin must be matched by one End
            // on the same proxy to obtain the response or its exception.
            return base.Channel.BeginGetImageryMetadata(request, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataResponse EndGetImageryMetadata(global::System.IAsyncResult result) {
            return base.Channel.EndGetImageryMetadata(result);
        }
        
        /// <summary>
        /// Adapts InvokeAsync's untyped signature. inValues is the one-element array built in
        /// GetImageryMetadataAsync, so index 0 holds the request.
        /// </summary>
        private global::System.IAsyncResult OnBeginGetImageryMetadata(object[] inValues, System.AsyncCallback callback, object asyncState) {
            global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataRequest request = ((global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataRequest)(inValues[0]));
            return this.BeginGetImageryMetadata(request, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the typed reply into the object array that InvokeAsync later passes to the
        /// completion callback as Results. An exception from EndGetImageryMetadata reaches
        /// subscribers as Error instead.
        /// </summary>
        private object[] OnEndGetImageryMetadata(global::System.IAsyncResult result) {
            global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataResponse retVal = this.EndGetImageryMetadata(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs after InvokeAsync posts back, with state being ClientBase's
        /// InvokeAsyncCompletedEventArgs. With no subscriber, the response or error is dropped.
        /// </summary>
        private void OnGetImageryMetadataCompleted(object state) {
            if ((this.GetImageryMetadataCompleted != null)) {
                global::System.ServiceModel.ClientBase<global::Telerik.Windows.Controls.Map.VEWPFImageryService.IImageryService>.InvokeAsyncCompletedEventArgs e = ((global::System.ServiceModel.ClientBase<global::Telerik.Windows.Controls.Map.VEWPFImageryService.IImageryService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetImageryMetadataCompleted(this, new GetImageryMetadataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState, so a handler cannot tell overlapping calls apart by UserState.
        /// </summary>
        public void GetImageryMetadataAsync(global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataRequest request) {
            this.GetImageryMetadataAsync(request, null);
        }
        
        public void GetImageryMetadataAsync(global::Telerik.Windows.Controls.Map.VEWPFImageryService.ImageryMetadataRequest request, object userState) {
            // Creates each delegate only once; later calls reuse them, so a request allocates just
            // its argument array.
            if ((this.onBeginGetImageryMetadataDelegate == null)) {
                this.onBeginGetImageryMetadataDelegate = new BeginOperationDelegate(this.OnBeginGetImageryMetadata);
            }
            if ((this.onEndGetImageryMetadataDelegate == null)) {
                this.onEndGetImageryMetadataDelegate = new EndOperationDelegate(this.OnEndGetImageryMetadata);
            }
            if ((this.onGetImageryMetadataCompletedDelegate == null)) {
                this.onGetImageryMetadataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetImageryMetadataCompleted);
            }
            // InvokeAsync calls the begin delegate with the argument array, then the end delegate
            // when the reply arrives, then posts the completed callback with userState attached.
            base.InvokeAsync(this.onBeginGetImageryMetadataDelegate, new object[] {
                        request}, this.onEndGetImageryMetadataDelegate, this.onGetImageryMetadataCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Mirrors the GetImageryMetadata members above for MapUriRequest and MapUriResponse, and
        /// is likewise a blocking call on the channel.
        /// </summary>
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriResponse GetMapUri(global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriRequest request) {
            return base.Channel.GetMapUri(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::System.IAsyncResult BeginGetMapUri(global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMapUri(request, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriResponse EndGetMapUri(global::System.IAsyncResult result) {
            return base.Channel.EndGetMapUri(result);
        }
        
        /// <summary>
        /// Index 0 is the MapUriRequest placed there by GetMapUriAsync.
        /// </summary>
        private global::System.IAsyncResult OnBeginGetMapUri(object[] inValues, System.AsyncCallback callback, object asyncState) {
            global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriRequest request = ((global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriRequest)(inValues[0]));
            return this.BeginGetMapUri(request, callback, asyncState);
        }
        
        private object[] OnEndGetMapUri(global::System.IAsyncResult result) {
            global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriResponse retVal = this.EndGetMapUri(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Wraps e.Results, whose index 0 is the MapUriResponse from OnEndGetMapUri, into
        /// GetMapUriCompletedEventArgs. Nothing is raised when no handler is attached.
        /// </summary>
        private void OnGetMapUriCompleted(object state) {
            if ((this.GetMapUriCompleted != null)) {
                global::System.ServiceModel.ClientBase<global::Telerik.Windows.Controls.Map.VEWPFImageryService.IImageryService>.InvokeAsyncCompletedEventArgs e = ((global::System.ServiceModel.ClientBase<global::Telerik.Windows.Controls.Map.VEWPFImageryService.IImageryService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMapUriCompleted(this, new GetMapUriCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMapUriAsync(global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriRequest request) {
            this.GetMapUriAsync(request, null);
        }
        
        /// <summary>
        /// Same lazy setup as GetImageryMetadataAsync, using the GetMapUri delegate fields and
        /// raising GetMapUriCompleted.
        /// </summary>
        public void GetMapUriAsync(global::Telerik.Windows.Controls.Map.VEWPFImageryService.MapUriRequest request, object userState) {
            if ((this.onBeginGetMapUriDelegate == null)) {
                this.onBeginGetMapUriDelegate = new BeginOperationDelegate(this.OnBeginGetMapUri);
            }
            if ((this.onEndGetMapUriDelegate == null)) {
                this.onEndGetMapUriDelegate = new EndOperationDelegate(this.OnEndGetMapUri);
            }
            if ((this.onGetMapUriCompletedDelegate == null)) {
                this.onGetMapUriCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMapUriCompleted);
            }
            base.InvokeAsync(this.onBeginGetMapUriDelegate, new object[] {
                        request}, this.onEndGetMapUriDelegate, this.onGetMapUriCompletedDelegate, userState);
        }
    }
}
