/*
 * Represents one iOS NativeScript application as a remote debugging target and opens a debugging
 * connection to it through device notifications. BeginDebuggingAsync first listens for the app's
 * ready-for-attach notification and then posts an attach request. When the reply arrives,
 * HandleNotificationAsync opens a stream to a fixed device TCP port and wraps it in a
 * NativeScriptConnection. The pending subscription is the only mutable state. The success path,
 * the error path and Dispose all release it through UnsubscribeReadyForAttachObserver. Faults from
 * a failed wait or from the opened connection surface as this object's Faulted event.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS.Inspector
{
    using System;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;
    using iMobileDeviceSharp.NotificationProxy;
    using iMobileDeviceSharp.Transport;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.Helpers;
    using System.Reactive.Linq;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    internal class NativeScriptWebView : IRemoteDebuggable, IDebuggableFrontendLocationProvider
    {
        /// <summary>
        /// Port the app listens on for the debugger; FrontendStartupAddress repeats the same
        /// number, 18181, in its ws query, so the two values have to change together.
        /// </summary>
        private const int DeviceTcpPort = 18181;
        /// <summary>
        /// Both notification names are the application identifier followed by a suffix, so the
        /// exchange is scoped to that app; for example, identifier demo.app yields
        /// demo.app:NativeScript.Debug.AttachRequest.
        /// </summary>
        private const string AttachRequestNotificationSuffix = ":NativeScript.Debug.AttachRequest";
        private const string ReadyForAttachNotificationSuffix = ":NativeScript.Debug.ReadyForAttach";
        
        private readonly NotificationProxyClient notificationClient;
        private readonly string applicationIdentifier;
        private readonly iOSDevice device;

        /// <summary>
        /// Non-null only while an attach is waiting for the ready notification.
        /// </summary>
        private IDisposable readyForAttachObserver;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Faulted;

        public string ApplicationIdentifier 
        {
            get 
            { 
                return this.applicationIdentifier; 
            }
        }

        public string Title 
        { 
            get 
            { 
                return "[Experimental] NativeScript"; 
            } 
        }

        public Uri Location 
        { 
            get 
            { 
                return null; 
            } 
        }

        public string FrontendStartupAddress
        {
            get
            {
                return this.LocationPrefix + "main.html?ws=localhost:18181";
            }
        }

        public string LocationPrefix 
        {
            get 
            {
                return "http://native-script-ios/";
            }
        }

        public string ResourcesRelativePath
        {
            get
            {
                return "native-script-ios";
            }
        }

        public string AdditionalFilesRelativePath
        {
            get
            {
                return "ios-additional-files";
            }
        }

        public string PageIdentifier
        {
            get 
            { 
                return this.applicationIdentifier; 
            }
        }

        public DevicePlatform Platform 
        { 
            get 
            { 
                return DevicePlatform.iOS; 
            } 
        }

        public ProjectFramework Framework 
        { 
            get 
            { 
                return ProjectFramework.NativeScript; 
            }
        }
        
        public NativeScriptWebView(string applicationIdentifier, NotificationProxyClient notificationClient, iOSDevice iOSDevice)
        {
            this.applicationIdentifier = applicationIdentifier;
            this.notificationClient = notificationClient;
            this.device = iOSDevice;
        }

        public async Task<IConnection> BeginDebuggingAsync(DebuggerType debuggerType)
        {
            var taskCompletionSource = new TaskCompletionSource<IConnection>();

            // Subscribes before the request is posted so that an immediate reply cannot be missed;
            // if no notification arrives within 5 seconds, the Timeout operator errors and the
            // error handler runs.
            this.readyForAttachObserver = notificationClient
                .ObserveNotifications(this.applicationIdentifier + ReadyForAttachNotificationSuffix)
                .Timeout(TimeSpan.FromSeconds(5))
                .Subscribe(
                    notification => this.HandleNotificationAsync().CopyResultToCompletionSource(taskCompletionSource),
                    error =>
                    {
                        this.RaiseFaulted();
                        this.UnsubscribeReadyForAttachObserver();
                        
                        // Completes the awaited task with the error, such as the TimeoutException
                        // from the 5-second limit, so BeginDebuggingAsync throws it.
                        taskCompletionSource.SetException(error);
                    });
            
            await this.notificationClient.PostNotificationAsync(this.applicationIdentifier + AttachRequestNotificationSuffix);

            // Waits until the completion source receives either the connection task's result from
            // CopyResultToCompletionSource or the error.
            return await taskCompletionSource.Task;
        }

        private async Task<IConnection> HandleNotificationAsync()
        {
            // Stops listening first, so a repeated ready notification does not open a second
            // connection.
            this.UnsubscribeReadyForAttachObserver();

            // Convert.ToUInt16 accepts 18181 because it lies within 0 to 65535.
            var stream = await this.device.ConnectAsyncCore(Convert.ToUInt16(DeviceTcpPort));
            var remoteWebInspectorConnection = new NativeScriptConnection(stream);

            // Forwards a fault of the connection to this object's Faulted event; the add and
            // remove delegates let the helper attach and detach the handler on the connection.
            EventHelper.HandleOnce<EventArgs<Exception>>(
                this.Application_Faulted,
                handler => remoteWebInspectorConnection.Faulted += handler,
                handler => remoteWebInspectorConnection.Faulted -= handler);

            return remoteWebInspectorConnection;
        }

        private void RaiseFaulted()
        {
            // Copying the delegate first means a subscriber removed between the check and the call
            // cannot cause a NullReferenceException.
            EventHandler handler = this.Faulted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void UnsubscribeReadyForAttachObserver()
        {
            if (this.readyForAttachObserver != null)
            {
                this.readyForAttachObserver.Dispose();
                // Clearing the field makes repeated calls from the success path, the error path
                // and Dispose harmless.
                this.readyForAttachObserver = null;
            }
        }

        public bool Equals(IRemoteDebuggable other)
        {
            var webView = other as NativeScriptWebView;
            // Two targets match only when both are NativeScriptWebView and share the application
            // identifier; null or any other type gives false.
            return webView != null && this.PageIdentifier == webView.PageIdentifier;
        }

        public void Dispose()
        {
            this.UnsubscribeReadyForAttachObserver();
        }

        private void Application_Faulted(object sender, EventArgs<Exception> args)
        {
            this.RaiseFaulted();
        }
    }
}
