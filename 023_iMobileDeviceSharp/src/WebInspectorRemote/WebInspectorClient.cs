/*
 * Keeps a session with the device's web inspector service. It tracks which inspectable
 * applications are connected and relays web socket traffic between per-page proxies and those
 * applications. The constructor starts an asynchronous connect. On success it sends
 * _rpc_reportIdentifier: and then receives messages in a repeating loop, dispatching each by its
 * selector. On a null connection it waits for a webinspectord enabled notification and then tries
 * again. Incoming messages update a map of top-level applications, which raises the connect and
 * disconnect events, and a map from every inspectable identifier to its top-level application. The
 * nested WIRConnection wraps outgoing calls as binary plists and reassembles partial incoming
 * ones. A receive error tears everything down and reconnects unless Dispose has run.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.Serialization.Plists;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp.NotificationProxy;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.WebInspectorRemote
{
    /// <summary>
    /// Once Dispose has run, a receive error no longer triggers a reconnect and closing a proxy
    /// sends no close request.
    /// </summary>
    public class WebInspectorClient : IDisposable
    {
        /// <summary>
        /// Upper-case D-format GUID sent as WIRConnectionIdentifierKey in every outgoing call; only
        /// the constructor sets it, so it stays the same across reconnects.
        /// </summary>
        private readonly string guid;
        private readonly IServiceConnectionFactory serviceFactory;
        private readonly NotificationProxyClient notificationProxy;
        /// <summary>
        /// Holds only top-level applications (those with no host identifier), keyed by application
        /// identifier; every successful add or remove here raises ApplicationConnected or
        /// ApplicationDisconnected.
        /// </summary>
        private readonly ConcurrentDictionary<string, Application> connectedApplications;
        /// <summary>
        /// Maps every inspectable identifier, including child ones that name a host, to the
        /// top-level Application that owns it, so a listing for a child updates its host.
        /// </summary>
        private readonly ConcurrentDictionary<string, Application> inspectorApplications;
        /// <summary>
        /// Keyed by each proxy's Guid, which is sent as WIRSenderKey and comes back as
        /// WIRDestinationKey on incoming socket data.
        /// </summary>
        private readonly ConcurrentDictionary<string, WebSocketProxy> inspectorConnections;
        /// <summary>
        /// Null before the first connect and after each teardown; SendMessageAsync checks it before
        /// sending.
        /// </summary>
        private WIRConnection connection;
        private IDisposable connectionSubscriptionToken;
        private IDisposable notificationSubscriptionToken;
        /// <summary>
        /// Set first in Dispose and read by OnRpcError and RequestCloseAsync.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Plist keys of the protocol: FinalMessage and PartialMessage wrap the encoded payload,
        /// Selector and Argument form each RPC message, and the rest are keys inside the argument
        /// dictionary.
        /// </summary>
        internal static class Constants
        {
            internal const string FinalMessage = "WIRFinalMessageKey";
            internal const string PartialMessage = "WIRPartialMessageKey";
            internal const string Selector = "__selector";
            internal const string Argument = "__argument";
            internal const string ConnectionIdentifier = "WIRConnectionIdentifierKey";
            internal const string ApplicationDictionary = "WIRApplicationDictionaryKey";
            internal const string ApplicationIdentifier = "WIRApplicationIdentifierKey";
            internal const string HostApplicationIdentifier = "WIRHostApplicationIdentifierKey";
            internal const string ApplicationBundleIdentifier = "WIRApplicationBundleIdentifierKey";
            internal const string ApplicationName = "WIRApplicationNameKey";
            internal const string IsApplicationActive = "WIRIsApplicationActiveKey";
            internal const string Listing = "WIRListingKey";
            internal const string IndicateEnabled = "WIRIndicateEnabledKey";
            internal const string AutomaticallyPause = "WIRAutomaticallyPause";
            internal const string SocketData = "WIRSocketDataKey";
            internal const string PageIdentifier = "WIRPageIdentifierKey";
            internal const string Title = "WIRTitleKey";
            internal const string Url = "WIRURLKey";
            internal const string Sender = "WIRSenderKey";
            internal const string Destination = "WIRDestinationKey";
            internal const string MessageData = "WIRMessageDataKey";
        }

        public event EventHandler<ApplicationEventArgs> ApplicationConnected;
        public event EventHandler<ApplicationEventArgs> ApplicationDisconnected;

        /// <summary>
        /// Lists top-level applications only; child inspectables are never added to this
        /// dictionary.
        /// </summary>
        public IEnumerable<Application> ConnectedApplications
        {
            get { return this.connectedApplications.Values; }
        }

        /// <summary>
        /// Connect is started without being awaited, so the constructor returns before any
        /// connection exists, and messages are later handled on other threads.
        /// </summary>
        public WebInspectorClient(IServiceConnectionFactory serviceFactory, NotificationProxyClient notificationProxy)
        {
            this.guid = Guid.NewGuid().ToString("D").ToUpperInvariant();
            this.serviceFactory = serviceFactory;
            this.notificationProxy = notificationProxy;
            this.connectedApplications = new ConcurrentDictionary<string, Application>();
            this.inspectorApplications = new ConcurrentDictionary<string, Application>();
            this.inspectorConnections = new ConcurrentDictionary<string, WebSocketProxy>();
            this.Connect();
        }

        #region Message Receipt

        /// <summary>
        /// Reads __argument before the switch; selectors not listed fall through and are dropped.
        /// </summary>
        private void OnRpcMessageReceived(IDictionary message)
        {
            var arguments = (IDictionary)message[Constants.Argument];

            switch ((string)message[Constants.Selector])
            {
                case "_rpc_reportSetup:":
                    this.OnReportSetup();
                    break;
                case "_rpc_reportConnectedApplicationList:":
                    this.OnConnectedApplicationListReceived(arguments);
                    break;
                case "_rpc_applicationConnected:":
                    this.OnApplicationConnected(arguments);
                    break;
                case "_rpc_applicationSentListing:":
                    this.OnApplicationSentListing(arguments);
                    break;
                case "_rpc_applicationSentData:":
                    this.OnApplicationSentData(arguments);
                    break;
                case "_rpc_applicationDisconnected:":
                    this.OnApplicationDisconnected(arguments);
                    break;
                case "_rpc_applicationUpdated:":
                    this.OnApplicationUpdated(arguments);
                    break;
            }
        }

        private void OnReportSetup()
        {
        }

        /// <summary>
        /// Reconciles the full list against the stored top-level apps. For example, with A and B
        /// stored and a list reporting A and C active and B inactive: C goes through
        /// OnApplicationConnected, A is left alone, and B is removed with a disconnect event. A
        /// child is never in connectedApplications, so each list registers it again and requests
        /// its listing again.
        /// </summary>
        public void OnConnectedApplicationListReceived(IDictionary arguments)
        {
            // Only the values of the application dictionary are used; its keys are ignored.
            var foundApplications = ((IDictionary)arguments[Constants.ApplicationDictionary]).Values.Cast<IDictionary>();
            var foundIdentifiers = new List<string>();

            foreach (var application in foundApplications)
            {
                if (IsApplicationActive(application))
                {
                    var identifier = (string)application[Constants.ApplicationIdentifier];
                    foundIdentifiers.Add(identifier);
                    if (!this.connectedApplications.ContainsKey(identifier))
                    {
                        this.OnApplicationConnected(application);
                    }
                }
            }

            // ToArray snapshots the difference before RemoveApplication changes the dictionary;
            // any stored app missing from the list or reported inactive is removed.
            foreach (var applicationIdentifier in this.connectedApplications.Keys.Except(foundIdentifiers).ToArray())
            {
                this.RemoveApplication(applicationIdentifier);
            }
        }

        /// <summary>
        /// A message with no host identifier creates a top-level Application, giving it
        /// RequestSocketSetupAsync for opening page sockets. A child looks up its host's
        /// Application instead. If the host is unknown, application stays null and nothing is
        /// recorded or requested.
        /// </summary>
        private void OnApplicationConnected(IDictionary arguments)
        {
            var applicationIdentifier = (string)arguments[Constants.ApplicationIdentifier];
            var hostApplicationIdentifier = (string)arguments[Constants.HostApplicationIdentifier];

            Application application;
            if (string.IsNullOrEmpty(hostApplicationIdentifier))
            {
                var applicationName = (string)arguments[Constants.ApplicationName];
                // A missing key reads as null through the non-generic indexer, so the bundle falls
                // back to the application identifier.
                var applicationBundle = (string)arguments[Constants.ApplicationBundleIdentifier]
                    ?? (string)arguments[Constants.ApplicationIdentifier];

                application = new Application(applicationIdentifier, applicationName, applicationBundle, this.RequestSocketSetupAsync);
                this.AddApplication(application);
            }
            else
            {
                this.TryGetInspectable(hostApplicationIdentifier, out application);
            }

            if (application != null)
            {
                // Registers the identifier itself, so a later listing for a child reaches its
                // host. The listing request is not awaited, so a failed send here does not stop
                // the receive loop.
                this.AddInspectable(applicationIdentifier, application);
                this.RequestListingAsync(applicationIdentifier);
            }
        }

        /// <summary>
        /// For a child identifier, Update is applied to the host Application that AddInspectable
        /// stored for it.
        /// </summary>
        private void OnApplicationSentListing(IDictionary arguments)
        {
            var applicationIdentifier = (string)arguments[Constants.ApplicationIdentifier];
            Application application;
            if (this.TryGetInspectable(applicationIdentifier, out application))
            {
                application.Update(arguments);
            }
        }

        /// <summary>
        /// Destination is a proxy Guid; data for a proxy that was never registered or has already
        /// closed is dropped.
        /// </summary>
        private void OnApplicationSentData(IDictionary arguments)
        {
            var destination = (string)arguments[Constants.Destination];
            var data = (byte[])arguments[Constants.MessageData];
            WebSocketProxy proxy;
            if (this.inspectorConnections.TryGetValue(destination, out proxy))
            {
                proxy.OnDataReceived(data);
            }
        }

        /// <summary>
        /// Only a top-level application is removed from connectedApplications and announced. The
        /// inspectable entry is removed in both cases, but child entries of a removed host stay
        /// until their own disconnect arrives.
        /// </summary>
        private void OnApplicationDisconnected(IDictionary arguments)
        {
            var applicationIdentifier = (string)arguments[Constants.ApplicationIdentifier];
            var hostApplicationIdentifier = (string)arguments[Constants.HostApplicationIdentifier];

            if (string.IsNullOrEmpty(hostApplicationIdentifier))
            {
                this.RemoveApplication(applicationIdentifier);
            }

            this.RemoveInspectable(applicationIdentifier);
        }

        private void OnApplicationUpdated(IDictionary arguments)
        {
            // An update marked active is handled as a connect. For a known top-level app,
            // AddApplication keeps the stored app and raises no second ApplicationConnected.
            if (IsApplicationActive(arguments))
            {
                this.OnApplicationConnected(arguments);
            }
            else
            {
                this.OnApplicationDisconnected(arguments);
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts a bool, a number (any nonzero value is true) or a
        /// "True"/"False" string; for example, an integer 0 gives false.
        /// </summary>
        private static bool IsApplicationActive(IDictionary arguments)
        {
            if (arguments.Contains(Constants.IsApplicationActive))
            {
                var value = arguments[Constants.IsApplicationActive];
                return Convert.ToBoolean(value);
            }
            // Uncertain if missing value indicates active or not, assume active on missing
            return true;
        }

        #endregion Message Receipt

        #region Internal Implementation

        private bool TryGetInspectable(string identifier, out Application application)
        {
            return this.inspectorApplications.TryGetValue(identifier, out application);
        }

        /// <summary>
        /// TryAdd leaves an existing mapping in place, so a repeated connect keeps the first
        /// Application stored for that identifier.
        /// </summary>
        private void AddInspectable(string identifier, Application application)
        {
            this.inspectorApplications.TryAdd(identifier, application);
        }

        /// <summary>
        /// Removing an identifier that is not present does nothing.
        /// </summary>
        private void RemoveInspectable(string identifier)
        {
            Application application;
            this.inspectorApplications.TryRemove(identifier, out application);
        }

        private void AddApplication(Application application)
        {
            // TryAdd keeps an existing entry, and only a newly added app is announced.
            if (this.connectedApplications.TryAdd(application.Identifier, application))
            {
                this.RaiseApplicationConnected(application);
            }
        }

        /// <summary>
        /// Handlers run synchronously on the thread that handled the message, so the next receive
        /// waits until they return.
        /// </summary>
        private void RaiseApplicationConnected(Application application)
        {
            if (this.ApplicationConnected != null)
            {
                this.ApplicationConnected.Invoke(this, new ApplicationEventArgs(application));
            }
        }

        /// <summary>
        /// The event is raised only when the identifier was actually present, so repeated
        /// disconnects announce once.
        /// </summary>
        private void RemoveApplication(string applicationIdentifier)
        {
            Application application;
            if (this.connectedApplications.TryRemove(applicationIdentifier, out application))
            {
                this.RaiseApplicationDisconnected(application);
            }
        }

        private void RaiseApplicationDisconnected(Application application)
        {
            if (this.ApplicationDisconnected != null)
            {
                this.ApplicationDisconnected.Invoke(this, new ApplicationEventArgs(application));
            }
        }

        #endregion Internal Implementation

        #region Connection Handling

        /// <summary>
        /// Only a null connection result leads to the deferred path in OnConnected; the service
        /// name is the web inspector service.
        /// </summary>
        private async void Connect()
        {
            var connection = await this.serviceFactory.ConnectToServiceAsync("com.apple.webinspector").ConfigureAwait(false);
            this.OnConnected(connection);
        }

        /// <summary>
        /// The new WIRConnection is stored before SetupAsync because SendMessageAsync sends through
        /// this.connection.
        /// </summary>
        private async void OnConnected(IStreamConnection connection)
        {
            if (connection != null)
            {
                this.connection = new WIRConnection(connection);
                await this.SetupAsync().ConfigureAwait(false);
                // Subscribing only after SetupAsync completes means _rpc_reportIdentifier: is
                // always sent before the first receive. ReceiveAsync runs again after each message
                // until the subscription is disposed or a receive fails.
                this.connectionSubscriptionToken = Observable.FromAsync(() => this.connection.ReceiveAsync()).Repeat().Subscribe(this.OnRpcMessageReceived, this.OnRpcError);
            }
            else
            {
                this.ScheduleDeferredConnection();
            }
        }

        /// <summary>
        /// Connect failed.  Schedule a deferred connection when webinspectord says it's enabled.
        ///
        /// On most newer iOS versions, webinspectord won't be enabled when we connect, and
        /// we have to wait until we receive notification that webinspectord.enabled is true.
        /// </summary>
        private void ScheduleDeferredConnection()
        {
            // Any notification with this name triggers OnWebInspectorEnabled; the notification
            // payload is ignored.
            this.notificationSubscriptionToken = this.notificationProxy
                .ObserveNotifications(new[] { "com.apple.webinspectord.enabled" })
                .Subscribe(_ => this.OnWebInspectorEnabled());
        }

        /// <summary>
        /// The subscription is disposed before reconnecting so later notifications do not start
        /// extra connects; if Connect gets null again, a new subscription is made.
        /// </summary>
        private void OnWebInspectorEnabled()
        {
            this.notificationSubscriptionToken.Dispose();
            this.notificationSubscriptionToken = null;
            this.Connect();
        }

        /// <summary>
        /// The teardown empties both maps of applications and proxies, so after a reconnect the
        /// applications are announced again as the service reports them.
        /// </summary>
        private void OnRpcError(Exception error)
        {
            this.DisposeAndClearConnection();

            if (!this.isDisposed)
            {
                this.Connect();
            }
        }

        /// <summary>
        /// isDisposed is set before the teardown, so the proxies closed there reach
        /// RequestCloseAsync with it already true and send nothing.
        /// </summary>
        public void Dispose()
        {
            this.isDisposed = true;

            if (this.notificationSubscriptionToken != null)
            {
                this.notificationSubscriptionToken.Dispose();
                this.notificationSubscriptionToken = null;
            }

            this.DisposeAndClearConnection();
        }

        /// <summary>
        /// The subscription is disposed first to stop the receive loop, then the connection, then
        /// each top-level app is removed with a disconnect event, and finally every proxy is
        /// closed; inspectorApplications is left as is.
        /// </summary>
        private void DisposeAndClearConnection()
        {
            if (this.connectionSubscriptionToken != null)
            {
                this.connectionSubscriptionToken.Dispose();
                this.connectionSubscriptionToken = null;
            }

            if (this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }

            // ToArray snapshots the keys, because RemoveApplication changes the dictionary during
            // the loop.
            foreach(var applicationIdentifier in this.connectedApplications.Keys.ToArray())
            {
                this.RemoveApplication(applicationIdentifier);
            }

            // Each proxy is removed before Close is called, so the onClose callback's own
            // TryRemove finds nothing. The connection is already gone, so its close request
            // cannot be sent.
            foreach(var guid in this.inspectorConnections.Keys.ToArray())
            {
                WebSocketProxy proxy;
                this.inspectorConnections.TryRemove(guid, out proxy);
                proxy.Close();
            }
        }

        #endregion // Connection Handling

        #region RPC Calls

        /// <summary>
        /// A task that is already completed, shared so RequestCloseAsync can return without sending
        /// after Dispose.
        /// </summary>
        private static readonly TaskCompletionSource<object> completedTask = new TaskCompletionSource<object>();

        /// <summary>
        /// Completes the shared task once, before any instance can use it.
        /// </summary>
        static WebInspectorClient()
        {
            completedTask.SetResult(null);
        }

        /// <summary>
        /// Sent first on every new connection; it carries only the connection identifier.
        /// </summary>
        private Task SetupAsync()
        {
            var arguments = new Dictionary<object, object> { { Constants.ConnectionIdentifier, this.guid } };
            return this.SendMessageAsync("_rpc_reportIdentifier:", arguments);
        }

        private Task RequestListingAsync(string applicationIdentifier)
        {
            var arguments = new Dictionary<object, object>
            {
                { Constants.ConnectionIdentifier, this.guid },
                { Constants.ApplicationIdentifier, applicationIdentifier }
            };

            return this.SendMessageAsync("_rpc_forwardGetListing:", arguments);
        }

        private Task IndicateWebViewAsync(string applicationIdentifier, int pageIdentifier, bool indicationState)
        {
            var arguments = new Dictionary<object, object>
            {
                { Constants.ConnectionIdentifier, this.guid },
                { Constants.ApplicationIdentifier, applicationIdentifier },
                { Constants.IndicateEnabled, indicationState },
                { Constants.PageIdentifier, pageIdentifier }
            };

            return this.SendMessageAsync("_rpc_forwardIndicateWebView:", arguments);
        }

        /// <summary>
        /// Given to each top-level Application as its way to open a socket to one page. socketGuid
        /// starts as null because the closures must exist before the proxy, which supplies the
        /// Guid; the closures read the variable when they run, by which time it holds the proxy's
        /// Guid.
        /// </summary>
        private async Task<WebSocketProxy> RequestSocketSetupAsync(string applicationIdentifier, short pageIdentifier)
        {
            var arguments = new Dictionary<object, object>
            {
                { Constants.ConnectionIdentifier, this.guid },
                { Constants.ApplicationIdentifier, applicationIdentifier },
                { Constants.PageIdentifier, pageIdentifier },
            };

            string socketGuid = null;
            // A short page identifier is widened to int here; the setup message itself carries it
            // as a short.
            Func<byte[], Task> onSend = (data) => this.SendDataAsync(applicationIdentifier, socketGuid, pageIdentifier, data);
            Action onClose = () =>
            {
                WebSocketProxy removedProxy;
                this.inspectorConnections.TryRemove(socketGuid, out removedProxy);
                // The close request is not awaited: when the connection is lost it faults and is
                // dropped, and the teardown that follows cleans up the rest.
                this.RequestCloseAsync(applicationIdentifier, socketGuid, pageIdentifier);
            };
            var proxy = new WebSocketProxy(onSend, onClose);

            socketGuid = proxy.Guid;
            // The proxy is registered before the setup request is sent, so data the application
            // sends back right after setup already finds it.
            this.inspectorConnections.TryAdd(socketGuid, proxy);

            await this.SendMessageAsync("_rpc_forwardSocketSetup:", arguments).ConfigureAwait(false);
            return proxy;
        }

        /// <summary>
        /// Wraps one chunk of socket data from a proxy, naming the proxy's Guid as sender so
        /// replies come back with it as destination.
        /// </summary>
        private Task SendDataAsync(string applicationIdentifier, string socketGuid, int pageIdentifier, byte[] data)
        {
            var arguments = new Dictionary<object, object>
            {
                { Constants.ConnectionIdentifier, this.guid },
                { Constants.ApplicationIdentifier, applicationIdentifier },
                { Constants.Sender, socketGuid },
                { Constants.PageIdentifier, pageIdentifier },
                { Constants.SocketData, data }
            };

            return this.SendMessageAsync("_rpc_forwardSocketData:", arguments);
        }

        /// <summary>
        /// Called from a proxy's onClose; after Dispose it returns the shared completed task
        /// without touching the connection.
        /// </summary>
        private Task RequestCloseAsync(string applicationIdentifier, string socketGuid, int pageIdentifier)
        {
            if (this.isDisposed)
            {
                return completedTask.Task;
            }

            var arguments = new Dictionary<object, object>
            {
                { Constants.ConnectionIdentifier, this.guid },
                { Constants.ApplicationIdentifier, applicationIdentifier },
                { Constants.Sender, socketGuid },
                { Constants.PageIdentifier, pageIdentifier },
            };

            return this.SendMessageAsync("_rpc_forwardDidClose:", arguments);
        }

        /// <summary>
        /// Returns a faulted task instead of throwing when there is no live connection. For
        /// example, a send after teardown surfaces as a failed task to the awaiting caller.
        /// </summary>
        private Task SendMessageAsync(string selector, IDictionary arguments = null)
        {
            if (this.connection != null && this.connection.IsConnected)
            {
                return this.connection.SendMessageAsync(selector, arguments);
            }

            var task = new TaskCompletionSource<object>();
            task.TrySetException(new Exception("Disconnected from Web Inspector Remote."));
            return task.Task;
        }

        #endregion // RPC Calls

        // Encapsulates the WebInspector Remote protocol semantics.
        private class WIRConnection : IPacketConnection<IDictionary>
        {
            /// <summary>
            /// Carries whole plist dictionaries over the stream in binary format; WIRConnection
            /// adds the message envelope on top.
            /// </summary>
            private readonly PListConnection innerConnection;

            public event EventHandler Closed;

            public bool IsConnected
            {
                get { return this.innerConnection.IsConnected; }
            }

            /// <summary>
            /// Forwards the inner connection's Closed event as its own.
            /// </summary>
            public WIRConnection(IStreamConnection innerConnection)
            {
                this.innerConnection = new PListConnection(innerConnection, PListFormat.Binary);
                this.innerConnection.Closed += (o, e) => this.RaiseClosed();
            }

            public void Dispose()
            {
                this.innerConnection.Dispose();
            }

            /// <summary>
            /// Encodes the message as a binary plist and sends it as a single WIRFinalMessageKey
            /// payload; sends are never split into partial messages.
            /// </summary>
            public Task SendAsync(IDictionary dictionary)
            {
                byte[] data;
                using (var stream = new MemoryStream())
                {
                    BinaryPlistWriter binaryPlistWriter = new BinaryPlistWriter();
                    binaryPlistWriter.WriteObject(stream, dictionary);
                    data = stream.ToArray();
                }

                var idao = new PListDict()
                {
                    {  Constants.FinalMessage, new PListData(data) }
                };

                return this.innerConnection.SendAsync(idao);
            }

            /// <summary>
            /// A non-empty final payload is decoded at once, and a non-empty partial payload starts
            /// accumulation. A packet with neither yields an empty dictionary. The final key is
            /// checked first, so a packet carrying both is treated as final.
            /// </summary>
            public async Task<IDictionary> ReceiveAsync()
            {
                var receivedDictionary = await this.innerConnection.ReceiveAsync().ConfigureAwait(false);
                IPListElement finalMessage;
                IPListElement partialMessage;

                if (receivedDictionary.TryGetValue(Constants.FinalMessage, out finalMessage) && ((PListData)finalMessage).Value.Length > 0)
                {
                    var byteData = ((PListData)finalMessage).Value;
                    return await this.ReceiveFinalAsync(byteData).ConfigureAwait(false);
                }

                if (receivedDictionary.TryGetValue(Constants.PartialMessage, out partialMessage) && ((PListData)partialMessage).Value.Length > 0)
                {
                    var byteData = ((PListData)partialMessage).Value;
                    return await this.ReceivePartialAsync(new List<byte>(byteData)).ConfigureAwait(false);
                }

                return new Dictionary<string, object>();
            }

            /// <summary>
            /// A null argument becomes an empty dictionary, so every message carries both
            /// __selector and __argument.
            /// </summary>
            internal Task SendMessageAsync(string selector, IDictionary arguments = null)
            {
                if (arguments == null)
                {
                    arguments = new Dictionary<string, object>();
                }

                var message = new Dictionary<string, object> { { Constants.Selector, selector }, { Constants.Argument, arguments } };

                return this.SendAsync(message);
            }

            /// <summary>
            /// Appends each further payload to dataSoFar until a final one arrives, then decodes
            /// the whole buffer. For example, partial chunks of 3 and 2 bytes followed by a final
            /// chunk of 4 bytes give 9 bytes decoded as one plist. A packet with neither key
            /// discards the bytes gathered so far and returns an empty dictionary.
            /// </summary>
            private async Task<IDictionary> ReceivePartialAsync(List<byte> dataSoFar)
            {
                var receivedDictionary = await this.innerConnection.ReceiveAsync().ConfigureAwait(false);
                IPListElement finalPacket;
                IPListElement partialPacket;

                if (receivedDictionary.TryGetValue(Constants.FinalMessage, out finalPacket) && ((PListData)finalPacket).Value.Length > 0)
                {
                    var byteData = ((PListData)finalPacket).Value;
                    dataSoFar.AddRange(byteData);
                    return await this.ReceiveFinalAsync(dataSoFar).ConfigureAwait(false);
                }

                if (receivedDictionary.TryGetValue(Constants.PartialMessage, out partialPacket) && ((PListData)partialPacket).Value.Length > 0)
                {
                    var byteData = ((PListData)partialPacket).Value;
                    dataSoFar.AddRange(byteData);
                    return await this.ReceivePartialAsync(dataSoFar).ConfigureAwait(false);
                }

                return new Dictionary<string, object>();
            }

            /// <summary>
            /// Runs synchronously. A decoding error becomes a faulted task, which the receive loop
            /// passes to OnRpcError, and that leads to a teardown and reconnect.
            /// </summary>
            private Task<IDictionary> ReceiveFinalAsync(IEnumerable<byte> data)
            {
                var task = new TaskCompletionSource<IDictionary>();
                using (var stream = new MemoryStream(data.ToArray()))
                {
                    var plistObjectReader = new BinaryPlistReader();
                    try
                    {
                        var plistObject = plistObjectReader.ReadObject(stream);
                        task.SetResult(plistObject);
                    }
                    catch (Exception e)
                    {
                        task.SetException(e);
                    }
                }

                return task.Task;
            }

            private void RaiseClosed()
            {
                if (this.Closed != null)
                {
                    this.Closed.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
