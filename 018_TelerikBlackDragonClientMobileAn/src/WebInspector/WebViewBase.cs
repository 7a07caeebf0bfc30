/*
 * Shared base for debuggable Android pages. It stores the page identifier and the owning
 * application, keeps at most one open connection, copies location, title and frontend URL from
 * target data, and performs the WebSocket upgrade handshake. Subclasses supply OpenConnection and
 * the frontend address properties. BeginDebuggingAsync disposes any previous connection before
 * opening a new one and reports failures as a faulted task instead of throwing.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal abstract class WebViewBase : NotificationObject, IRemoteDebuggable, IDebuggableFrontendLocationProvider
    {
        /// <summary>
        /// Query used when the target offers no frontend URL; subclasses append it to
        /// DevToolsRequestAddress.
        /// </summary>
        protected const string QueryString = "page=2_1&ws=localhost:9222";
        protected const string DevToolsRequestAddress = "chrome-devtools://devtools/inspector.html?";
        /// <summary>
        /// The WebSocket protocol derives the accept value from the request's Sec-WebSocket-Key.
        /// This expected header therefore only matches the fixed key in the request format below,
        /// and changing one requires changing the other.
        /// </summary>
        protected const string WebsocketUpgadeAcceptedHeader = "Sec-WebSocket-Accept: 10A7kRMI2fJQxpZP/OGvO7bHAgA=";
        /// <summary>
        /// {0} is replaced by the request path, and the request ends with an empty line so that the
        /// server reads it as complete.
        /// </summary>
        protected const string WebsocketUpgradeRequestFormat = "GET {0} HTTP/1.1\r\n" +
                "Upgrade: WebSocket\r\n" +
                "Connection: Upgrade\r\n" +
                "Sec-WebSocket-Key: VGVsZXJpayBBcHBCdWlsZGVy\r\n" +
                "Sec-WebSocket-Version: 13\r\n" +
                "\r\n";

        protected readonly ApplicationBase application;
        /// <summary>
        /// The connection most recently returned by BeginDebuggingAsync. It is disposed whenever a
        /// new one is opened and when the page itself is disposed.
        /// </summary>
        private IConnection currentConnection;
        private Uri location;

        public string ApplicationIdentifier
        {
            get
            {
                return this.application.ApplicationIdentifier;
            }
        }

        public virtual string Title { get; set; }

        public Uri Location
        {
            get
            {
                return this.location;
            }
            private set
            {
                // The change event fires only on a real change. A null value is possible when the
                // target URL could not be parsed.
                if (this.location != value)
                {
                    this.location = value;
                    this.RaisePropertyChanged("Location");
                }
            }
        }

        /// <summary>
        /// Keeps the last non-empty frontend URL seen, because UpdateInfo never clears it.
        /// </summary>
        public string FrontendUrl { get; private set; }

        public string PageIdentifier { get; private set; }

        public DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.Android;
            }
        }

        public abstract string LocationPrefix { get; }

        public abstract string FrontendStartupAddress { get; }

        public abstract string ResourcesRelativePath { get; }

        public abstract string AdditionalFilesRelativePath { get; }

        public abstract ProjectFramework Framework { get; }

        internal WebViewBase(string pageIdentifier, ApplicationBase application)
        {
            this.PageIdentifier = pageIdentifier;
            this.application = application;
        }

        protected abstract IConnection OpenConnection(DebuggerType debuggerType);

        public virtual Task<IConnection> BeginDebuggingAsync(DebuggerType debuggerType)
        {
            try
            {
                // The old connection is disposed before the new one is opened. If opening fails,
                // no connection remains and the error is returned in the task.
                this.DisposeCurrentConnection();
                this.currentConnection = this.OpenConnection(debuggerType);
                return TaskHelpers.FromResult(this.currentConnection);
            }
            catch (Exception exception)
            {
                return TaskHelpers.FromError<IConnection>(exception);
            }
        }

        public bool Equals(IRemoteDebuggable other)
        {
            var that = other as WebViewBase;
            if (that == null)
            {
                return false;
            }

            // Two pages are equal when they belong to applications with the same Identifier and
            // have the same page identifier, regardless of object identity. Anything that is not a
            // WebViewBase compares unequal.
            return this.application.Identifier == that.application.Identifier && this.PageIdentifier == that.PageIdentifier;
        }

        public void UpdateInfo(RemoteDebuggingTarget target)
        {
            Uri requestUrl;
            // If the target URL cannot be parsed, requestUrl stays null and Location becomes null.
            Uri.TryCreate(target.Url, UriKind.RelativeOrAbsolute, out requestUrl);
            this.Location = requestUrl;
            this.Title = target.Title;

            // An empty frontend URL in a later update keeps the earlier value, so
            // CanServeFrontendTools in subclasses stays true once set.
            if (!string.IsNullOrEmpty(target.FrontendUrl))
            {
                this.FrontendUrl = target.FrontendUrl;
            }
        }

        public virtual void Dispose()
        {
            this.DisposeCurrentConnection();
        }

        protected virtual void DisposeCurrentConnection()
        {
            if (this.currentConnection != null)
            {
                this.currentConnection.Dispose();
                this.currentConnection = null;
            }
        }

        protected static void UpgradeWebSocket(Socket socket, string path)
        {
            var upgradeWebSocketRequest = string.Format(WebsocketUpgradeRequestFormat, path);
            // The upgrade response must contain the exact expected accept header. Otherwise an
            // InvalidOperationException carrying the whole response is thrown, and the socket
            // stays with the caller.
            var response = AdbHelper.Instance.SendHttpRequest(socket, upgradeWebSocketRequest, true);
            if (!response.Contains(WebsocketUpgadeAcceptedHeader))
            {
                throw new InvalidOperationException(string.Format("Couldn't upgrade to a web socket connection. Response is: {0}", response));
            }
        }
    }
}
