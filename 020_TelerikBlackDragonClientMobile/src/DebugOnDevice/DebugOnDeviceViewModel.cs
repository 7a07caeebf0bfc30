/*
 * Drives a DevTools web view attached to an app running on a device. Once imports are set,
 * OnImportsSatisfied chooses caching and screencast options from the framework, platform and OS
 * version, then starts InitializeDevToolsAsync. That method loads the frontend, creates an iOS or
 * WebSocket bridge, exposes it to the page and opens the connection. Web view events inject setup
 * scripts, pick an iOS inspector protocol and answer resource requests from bundled files or the
 * cache. Bridge events are posted to the SynchronizationContext as ConnectionClosed and
 * ConnectionFaulted. Dispose detaches handlers and disposes the bridge, debuggable and cache.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache;
using Telerik.BlackDragon.Client.Mobile.Properties;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.DevTools;
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Tasks;

using Path = System.IO.Path;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    public class DebugOnDeviceViewModel : DevToolsViewModelBase, IDebugOnDeviceViewModel, IPartImportsSatisfiedNotification
    {
        private const string InspectorBackendCommandsProtocolFileName = "InspectorBackendCommands.js";
        /// <summary>
        /// Example: legacy version "9.0" gives Protocol/Legacy/9.0/InspectorBackendCommands.js.
        /// </summary>
        private const string InspectorBackendCommandsProtocolLegacyFolderPathFormat = "Protocol/Legacy/{0}/{1}";
        /// <summary>
        /// Doubled braces are literal braces for string.Format, and {0} receives the protocol file
        /// path, so the page's inspectorBackendCommandsURLs returns a one-element array holding
        /// that path.
        /// </summary>
        private const string InspectorBackendCommandsUrlFunctionFormat = "InspectorFrontendHost.inspectorBackendCommandsURLs = function() {{ return ['{0}'] }};";

        /// <summary>
        /// Compared with the major part of the device version for Cordova apps on Android; 5 or
        /// higher turns on disableScreencast and transpileScripts.
        /// </summary>
        private const int AndroidLollipopVersion = 5;

        private readonly string deviceId;
        private readonly Version deviceVersion;
        /// <summary>
        /// The entries must stay in ascending order: Last() is taken as the latest legacy version,
        /// and the matching method picks the last entry not above the device version.
        /// </summary>
        private static readonly Version[] cordovaiOSInspectorProtocolLegacyVersions = new[] { new Version(7, 0), new Version(8, 0), new Version(9, 0), new Version(9, 3) };
        private static readonly Version cordovaiOSInspectorProtocolLatestLegacyVersion = cordovaiOSInspectorProtocolLegacyVersions.Last();
        private static readonly Version[] nativeScriptiOSInspectorProtocolLegacyVersions = new[] { new Version(7, 0), new Version(8, 0), new Version(9, 0) };
        private static readonly Version nativeScriptiOSInspectorProtocolLatestLegacyVersion = nativeScriptiOSInspectorProtocolLegacyVersions.Last();

        private IResourcesCache resourcesCache = null;
        /// <summary>
        /// Read on each LoadCompleted; true only for Cordova on Android with major version 5 or
        /// higher.
        /// </summary>
        private bool disableScreencast = false;
        /// <summary>
        /// Passed to the resources cache for each requested resource.
        /// </summary>
        private bool transpileScripts = false;
        private IRemoteDebuggable remoteDebuggable;
        private DebugOnDeviceBridgeBase debugOnDeviceBridge;

        public DebugOnDeviceViewModel(string deviceId, Version deviceVersion, IRemoteDebuggable remoteDebuggable)
        {
            this.deviceId = deviceId;
            this.deviceVersion = deviceVersion;
            this.remoteDebuggable = remoteDebuggable;

            // remoteDebuggable must be non-null here, since its Title is read.
            Title = "Debug On Device - " + this.remoteDebuggable.Title;
        }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IResourcesCacheFactory ResourcesCacheFactory { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        object IDebugOnDeviceViewModel.Content { get { return Content; } }

        public string DeviceId { get { return this.deviceId; } }

        public IRemoteDebuggable RemoteDebuggable { get { return this.remoteDebuggable; } }

        public event EventHandler ConnectionClosed;

        public event EventHandler ConnectionFaulted;

        public void OnImportsSatisfied()
        {
            // Only Cordova apps on Android get a resource cache; on every other case
            // resourcesCache stays null and no caching is done.
            if (this.RemoteDebuggable.Framework == ProjectFramework.Cordova && this.RemoteDebuggable.Platform == DevicePlatform.Android)
            {
                this.resourcesCache = this.ResourcesCacheFactory.Create(this.RemoteDebuggable.FrontendStartupAddress);
                if (this.deviceVersion.Major >= AndroidLollipopVersion)
                {
                    this.disableScreencast = true;
                    this.transpileScripts = true;
                }
            }

            // The returned task is not awaited, so OnImportsSatisfied returns as soon as
            // InitializeDevToolsAsync reaches its first await.
            this.InitializeDevToolsAsync();
        }

        public override void Dispose()
        {
            // Handlers are removed before the bridge is disposed, so bridge events raised during
            // disposal no longer reach this instance. The bridge, debuggable and cache fields are
            // set to null, so a second call skips them.
            if (this.WebView != null)
            {
                this.WebView.Initialized -= this.OnInitialized;
                this.WebView.LoadCompleted -= this.OnWebViewLoadCompleted;
                this.WebView.RequestResource -= this.OnWebViewRequestResource;
            }

            if (this.debugOnDeviceBridge != null)
            {
                this.debugOnDeviceBridge.ConnectionClosed -= this.OnConnectionClosed;
                this.debugOnDeviceBridge.ConnectionFaulted -= this.OnConnectionFaulted;
                this.debugOnDeviceBridge.Dispose();
                this.debugOnDeviceBridge = null;
            }

            if (this.remoteDebuggable != null)
            {
                this.remoteDebuggable.Dispose();
                this.remoteDebuggable = null;
            }

            if (this.resourcesCache != null)
            {
                this.resourcesCache.Dispose();
                this.resourcesCache = null;
            }

            base.Dispose();
        }

        private async Task InitializeDevToolsAsync()
        {
            // The bridge constructors and the handler subscriptions below all use WebView, so the
            // frontend is set up first.
            this.InitializeWebView(this.RemoteDebuggable.FrontendStartupAddress);
            
            if (this.RemoteDebuggable.Platform == DevicePlatform.iOS)
            {
                // iOS uses the native InspectorFrontendHost bridge; Android and every other
                // platform use WebSocketBridge.
                this.debugOnDeviceBridge = new InspectorFrontendHostNativeImplementation(this.WebView, this.RemoteDebuggable, this.Logger);
            }
            else
            {
                this.debugOnDeviceBridge = new WebSocketBridge(this.WebView, this.RemoteDebuggable, this.Logger);
            }

            this.WebView.RegisterJsObject("DebugOnDeviceBridge", this.debugOnDeviceBridge);

            this.WebView.Initialized += this.OnInitialized;
            this.WebView.LoadCompleted += this.OnWebViewLoadCompleted;
            this.WebView.RequestResource += this.OnWebViewRequestResource;

            this.debugOnDeviceBridge.ConnectionClosed += this.OnConnectionClosed;
            this.debugOnDeviceBridge.ConnectionFaulted += this.OnConnectionFaulted;

            // The connection is opened last, after all handlers are attached, so a close or fault
            // while opening still reaches OnConnectionClosed or OnConnectionFaulted.
            await this.debugOnDeviceBridge.EnsureConnectionIsOpen();
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            // The legacy-support script runs on every platform, before the platform-specific
            // scripts, with the regeneratorRuntime that transpiled async functions and generators call.
            this.ExecuteFile("devtools-legacy-support.js");
            this.ExecuteFile("regenerator-runtime.js");

            // Platforms other than iOS and Android get only the two shared scripts.
            switch (this.RemoteDebuggable.Platform)
            {
                case DevicePlatform.iOS:
                    this.ExecuteFile("ios-debug-on-device-tweaks.js");
                    this.ExecuteFile("ios-additional-files\\dom4.js");
                    this.SetupiOSWebInspectorProtocol();
                    break;
                case DevicePlatform.Android:
                    this.ExecuteFile("android-debug-on-device-tweaks.js");
                    break;
            }
        }

        private void OnWebViewLoadCompleted(object sender, LoadEventArgs e)
        {
            if (this.disableScreencast)
            {
                this.ExecuteFile("disable-screencast.js");
            }
        }

        /// <summary>
        /// Serves a request from bundled DevTools files when the URL starts with the debuggable's
        /// LocationPrefix and a matching file exists. Otherwise, for HTTP or HTTPS URLs with a
        /// cache present, it serves the request from the resources cache. When neither applies, e
        /// is left unanswered.
        /// </summary>
        private void OnWebViewRequestResource(object sender, RequestResourceEventArgs e)
        {
            var resourceUrl = ResourceNameHelper.TrimQuery(e.Url);

            // The MIME type comes from the extension of the TrimQuery result, with leading and
            // trailing '/' characters trimmed.
            var mimeType = MimeTypeHelper.GetMimeType(Path.GetExtension(resourceUrl.Trim(Path.AltDirectorySeparatorChar)));

            // Bundled files are searched only when ResourcesRelativePath is set and the raw URL
            // starts with LocationPrefix.
            if (!string.IsNullOrEmpty(this.RemoteDebuggable.ResourcesRelativePath) && e.Url.StartsWith(this.RemoteDebuggable.LocationPrefix))
            {
                var pathToAddtionalFilesFolder = Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, "DevToolsResources", this.RemoteDebuggable.ResourcesRelativePath);
                var originalResourcePath = resourceUrl.Substring(this.RemoteDebuggable.LocationPrefix.Length);
                
                if (!string.IsNullOrEmpty(this.RemoteDebuggable.AdditionalFilesRelativePath) && originalResourcePath.StartsWith(this.RemoteDebuggable.AdditionalFilesRelativePath))
                {
                    // A path under AdditionalFilesRelativePath switches to that folder and drops
                    // the prefix plus one separator: with "extra", the path "extra/x.js" becomes
                    // "x.js".
                    pathToAddtionalFilesFolder = pathToAddtionalFilesFolder.Replace(this.RemoteDebuggable.ResourcesRelativePath, this.RemoteDebuggable.AdditionalFilesRelativePath);
                    originalResourcePath = originalResourcePath.Substring(this.RemoteDebuggable.AdditionalFilesRelativePath.Length + 1);
                }

                var additionalResourceFileName = Path.Combine(pathToAddtionalFilesFolder, PathEx.Normalize(originalResourcePath));

                if (this.FileSystemHelper.FileExists(additionalResourceFileName))
                {
                    var fileStream = this.FileSystemHelper.TryOpenFileForReading(additionalResourceFileName, 10);
                    // A bundled file takes priority over the cache: the method returns as soon as
                    // it has responded.
                    e.RespondWith(fileStream, mimeType);
                    return;
                }
            }

            // resourceUrl must be an absolute URI, because the Uri constructor throws otherwise.
            var uri = new Uri(resourceUrl);
            if (this.resourcesCache != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                this.UseCachedResource(resourceUrl, mimeType, e);
            }
        }

        /// <summary>
        /// Waits for the resource task through TaskHelpers.TryExecuteSync and responds only when
        /// the task ran to completion, so a faulted or canceled task leaves the request unanswered.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        private void UseCachedResource(string resourceUrl, string mimeType, RequestResourceEventArgs e)
        {
            try
            {
                var resourceTask = this.resourcesCache.GetResourceTask(resourceUrl, this.transpileScripts);
                // The busy message appears only after the page has loaded, and only for a resource
                // that is not yet cached and is to be transpiled; requests during the first load
                // show nothing.
                if (this.IsWebViewLoadCompleted && !resourceTask.IsCached && resourceTask.Transpile)
                {
                    this.SetBusyIndication(Properties.Resources.DevToolsCachingMessage);
                }

                TaskHelpers.TryExecuteSync(() => resourceTask.Task);

                // Cleared whenever the page has loaded, whether or not the message was set above.
                if (this.IsWebViewLoadCompleted)
                {
                    this.ClearBusyIndication();
                }

                if (resourceTask.Task.Status == TaskStatus.RanToCompletion)
                {
                    e.RespondWith(resourceTask.Task.Result, mimeType);
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        private void ExecuteFile(string fileName)
        {
            var fileContent = this.GetFileContent(fileName);
            this.WebView.ExecuteScript(fileContent);
        }

        private void SetupiOSWebInspectorProtocol()
        {
            Version latestLegacyProtocolVersion;
            Version[] legacyProtocolVersions;

            if (this.RemoteDebuggable.Framework == ProjectFramework.Cordova)
            {
                latestLegacyProtocolVersion = cordovaiOSInspectorProtocolLatestLegacyVersion;
                legacyProtocolVersions = cordovaiOSInspectorProtocolLegacyVersions;
            }
            else
            {
                latestLegacyProtocolVersion = nativeScriptiOSInspectorProtocolLatestLegacyVersion;
                legacyProtocolVersions = nativeScriptiOSInspectorProtocolLegacyVersions;
            }

            // Only major and minor are compared, so 9.3.5 becomes 9.3. Devices at or below the
            // latest legacy version get a legacy protocol file; newer devices get no script here.
            var deviceIOSVersion = new Version(this.deviceVersion.Major, this.deviceVersion.Minor);
            if (deviceIOSVersion <= latestLegacyProtocolVersion)
            {
                var deviceLegacyProtocolVersion = this.GetMatchingiOSDeviceLegacyProtocolVersion(deviceIOSVersion, legacyProtocolVersions);
                var inspectorBackend = string.Format(InspectorBackendCommandsProtocolLegacyFolderPathFormat, deviceLegacyProtocolVersion, InspectorBackendCommandsProtocolFileName);
                this.WebView.ExecuteScript(string.Format(InspectorBackendCommandsUrlFunctionFormat, inspectorBackend));
            }
        }

        private string GetMatchingiOSDeviceLegacyProtocolVersion(Version deviceIOSVersion, Version[] legacyVersions)
        {
            // The discrepancy between the provided version and existing legacy versions will force the callee to always take an older version. 
            var matchingLegacyVersion = legacyVersions.LastOrDefault(v => deviceIOSVersion >= v) ?? legacyVersions.First();
            // Example with the Cordova list: device 9.2 matches 9.0 and returns "9.0"; device 6.1
            // is below every entry, so LastOrDefault gives null and the first entry, "7.0", is
            // used.
            return string.Format("{0}.{1}", matchingLegacyVersion.Major, matchingLegacyVersion.Minor);
        }

        private void OnConnectionClosed(object sender, EventArgs e)
        {
            // Only a closed connection shows a message; a faulted connection raises its event
            // without one.
            this.MessageDisplayService.ShowMessage("Debugging session ended.", "Connection lost.", MessageBoxButton.OK, NotificationImage.Error);

            // Posting raises the events on the imported SynchronizationContext rather than on the
            // thread of the bridge's event; DebugOnDeviceService closes the window from them.
            this.SynchronizationContext.Post(() => this.RaiseConnectionEvent(this.ConnectionClosed));
        }

        private void OnConnectionFaulted(object sender, EventArgs e)
        {
            this.SynchronizationContext.Post(() => this.RaiseConnectionEvent(this.ConnectionFaulted));
        }

        private void RaiseConnectionEvent(EventHandler eventHandler)
        {
            var eventCopy = eventHandler;
            if (eventCopy != null)
            {
                eventCopy(this, EventArgs.Empty);
            }
        }
    }
}
