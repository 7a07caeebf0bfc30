/*
 * Wraps a WebView from the iOS web-inspector library as a remote-debuggable target for an iOS
 * Cordova project, exposing its title, location and fixed frontend paths. BeginDebuggingAsync
 * opens one connection lazily and caches it, and the Closed and Faulted handlers clear that cache
 * so the next call opens a fresh connection. Updated events from the view are passed on as a
 * property-change notification.
 */
using iMobileDeviceSharp.WebInspectorRemote;
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class WebInspectorWebView : NotificationObject, IRemoteDebuggable,
        IEquatable<IRemoteDebuggable>, IDebuggableFrontendLocationProvider, IDisposable, IEquatable<WebView>
    {
        private readonly string applicationIdentifier;
        private readonly WebView view;
        /// <summary>
        /// Null until BeginDebuggingAsync opens a connection, and null again after that connection
        /// raises Closed or Faulted.
        /// </summary>
        private IConnection openedConnection;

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
                return this.view.Title;
            }
        }

        public Uri Location
        {
            get
            {
                // A new Uri is parsed from the view on every read, so a value that is not an
                // absolute URI throws here.
                return new Uri(this.view.Location);
            }
        }

        public string FrontendStartupAddress
        {
            get
            {
                return this.LocationPrefix + "main.html?ws=localhost:8080";
            }
        }

        public string LocationPrefix
        {
            get
            {
                return "http://webkit-inspector/";
            }
        }

        public string ResourcesRelativePath
        {
            get
            {
                return "webkit-inspector";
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
                throw new NotImplementedException();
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
                return ProjectFramework.Cordova;
            }
        }

        internal WebInspectorWebView(string applicationIdentifier, WebView webView)
        {
            this.applicationIdentifier = applicationIdentifier;
            this.view = webView;

            this.view.Updated += this.OnWebViewUpdated;
        }

        public bool Equals(IRemoteDebuggable other)
        {
            WebInspectorWebView typed = other as WebInspectorWebView;
            // Equality depends only on the wrapped view; the application identifier is not
            // compared, and other IRemoteDebuggable types are never equal.
            return typed != null && this.view.Equals(typed.view);
        }

        public bool Equals(WebView other)
        {
            return this.view.Equals(other);
        }

        public async Task<IConnection> BeginDebuggingAsync(DebuggerType debuggerType)
        {
            // While a connection is cached, every call returns that same instance, whatever
            // debuggerType is passed.
            if (this.openedConnection == null)
            {
                // The library connection is wrapped in WebInspectorConnection and cast so the
                // continuation yields the IConnection type the field holds.
                this.openedConnection = await this.view.OpenConnectionAsync().ContinueSynchronouslyWith(t => (IConnection)new WebInspectorConnection(t.Result));

                // Both events go to one handler, so either a normal close or a fault releases the
                // cached connection.
                this.openedConnection.Closed += this.OnConnectionLost;
                this.openedConnection.Faulted += this.OnConnectionLost;
            }

            return this.openedConnection;
        }

        private void OnConnectionLost(object sender, EventArgs args)
        {
            // The null check makes a second event after the cache is cleared do nothing.
            if (this.openedConnection != null)
            {
                this.openedConnection.Closed -= this.OnConnectionLost;
                this.openedConnection.Faulted -= this.OnConnectionLost;
                this.openedConnection = null;
            }
        }

        private void OnWebViewUpdated(object sender, EventArgs e)
        {
            // An empty property name tells listeners that any property may have changed, so they
            // re-read Title and Location.
            this.RaisePropertyChanged(string.Empty);
        }

        public void Dispose()
        {

        }
    }
}
