/*
 * Tracks the debuggable applications on one Android device by reading the device's abstract socket
 * names and keeping a concurrent map from socket name to application object. RefreshApplications
 * reads the names once and hands them to two scans. Sockets whose name contains "_devtools_remote"
 * are queried over HTTP and kept only if they report valid targets. Sockets ending in "-debug" are
 * added without a query. Entries that neither scan reports are removed. New entries raise
 * ApplicationConnected, while removed ones raise ApplicationDisconnected and are then disposed;
 * Dispose sets a flag that ends scans early and disposes the tracked applications without raising
 * events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class AndroidWebInspectorImplementation
    {
        internal const string Tag = "AndroidWebInspector";
        /// <summary>
        /// Raw HTTP requests are written straight onto the adb socket, and the empty line after the
        /// request line ends the headers. This one asks for the list of page targets; the one below
        /// asks for version information.
        /// </summary>
        internal const string JsonHttpRequest = "GET /json HTTP/1.1\r\n\r\n";
        internal const string JsonVersionsHttpRequest = "GET /json/version HTTP/1.1\r\n\r\n";

        /// <summary>
        /// Keys are socket names. RefreshApplications compares these keys with each application's
        /// Identifier, so the two must be equal for an entry to survive a refresh.
        /// </summary>
        private readonly ConcurrentDictionary<string, IInspectableApplication> connectedApplications;
        private readonly AndroidDevice device;
        private readonly IAdbHelper adbHelper;
        private readonly ISocketsProvider socketsProvider;
        /// <summary>
        /// Set by Dispose and checked before each socket in both scans, so a refresh that is
        /// running stops at its next socket.
        /// </summary>
        private bool disposed;

        public event System.EventHandler<System.EventArgs<IInspectableApplication>> ApplicationConnected;

        public event System.EventHandler<System.EventArgs<IInspectableApplication>> ApplicationDisconnected;

        internal AndroidWebInspectorImplementation(AndroidDevice device) : this(device, AdbHelper.Instance)
        { }

        internal AndroidWebInspectorImplementation(AndroidDevice device, IAdbHelper adbHelper)
            : this(device, adbHelper, new SocketsProvider(device.Device, adbHelper))
        {
        }

        /// <summary>
        /// The sockets provider is passed in so that socket discovery can be replaced; the shorter
        /// constructors build the default one from the device and adb helper.
        /// </summary>
        internal AndroidWebInspectorImplementation(AndroidDevice device, IAdbHelper adbHelper, ISocketsProvider socketsProvider)
        {
            this.device = device;
            this.adbHelper = adbHelper;
            this.socketsProvider = socketsProvider;
            this.connectedApplications = new ConcurrentDictionary<string, IInspectableApplication>();
        }

        public void Dispose()
        {
            // The flag is raised before the applications are disposed so that a concurrent scan
            // stops before it adds new entries.
            this.disposed = true;
            foreach (var application in this.connectedApplications.Values)
            {
                application.Dispose();
            }

            this.connectedApplications.Clear();
        }

        /// <summary>
        /// The removal step runs only if both scans return. Any exception is logged at debug level
        /// and swallowed, so that round removes nothing. Example: if the map holds A, B and C, the
        /// web scan returns {A} and the other scan returns {C}, then only B is removed.
        /// </summary>
        public void RefreshApplications()
        {
            try
            {
                var socketNames = this.socketsProvider.GetAllSocketNames();
                var refreshedWebInspectors = this.RefreshWebInspectorApplications(socketNames);
                var refreshedNativeScriptInspectors = this.RefreshNativeScriptApplications(socketNames);

                var removedApplicationIdentifiers = this.connectedApplications.Keys
                        .Except(refreshedWebInspectors)
                        .Except(refreshedNativeScriptInspectors);

                removedApplicationIdentifiers.ForEach(this.RemoveApplication);
            }
            catch(Exception ex)
            {
                this.LogDebugException(ex);
            }
        }

        /// <summary>
        /// Each socket is queried on its own, and a failure is logged and skipped. A failing socket
        /// is then absent from the returned set, so an application already tracked under it is
        /// removed by RefreshApplications, the same as one that reports no valid targets.
        /// </summary>
        private IEnumerable<string> RefreshWebInspectorApplications(IEnumerable<string> socketNames)
        {
            var refreshedWebInspectorIds = new HashSet<string>();
            var remoteSockets = socketNames.Where(socketName => socketName.Contains("_devtools_remote"));
            foreach (var remoteSocket in remoteSockets)
            {
                if (this.disposed)
                    break;

                try
                {
                    var data = this.GetRemoteSocketData(remoteSocket);
                    if (data.ValidTargets.Any())
                    {
                        // The factory runs only when no entry exists for this socket. Existing
                        // entries are reused and only get their targets and version data updated.
                        var webInspector = this.GetOrAddApplication(remoteSocket, () => new WebInspectorApplication(remoteSocket, this.device));
                        webInspector.UpdateInfo(data.ValidTargets, data.VersionsJson);
                        refreshedWebInspectorIds.Add(webInspector.Identifier);
                    }
                }
                catch (Exception ex)
                {
                    this.LogDebugException(ex);
                }
            }

            return refreshedWebInspectorIds;
        }

        /// <summary>
        /// No query is made here, so every socket name ending in "-debug" counts as a live
        /// application. An exception from the factory or from an event handler is not caught here
        /// and ends the whole refresh.
        /// </summary>
        private IEnumerable<string> RefreshNativeScriptApplications(IEnumerable<string> socketNames)
        {
            var refreshedNativeScriptIds = new HashSet<string>();
            var nativeScriptSockets = socketNames.Where(socketName => socketName.EndsWith("-debug"));
            foreach (var nativeScriptSocket in nativeScriptSockets)
            {
                if (this.disposed)
                    break;

                var nativeScriptApplication = this.GetOrAddApplication(nativeScriptSocket, () => new NativeScriptApplication(nativeScriptSocket, this.device));
                refreshedNativeScriptIds.Add(nativeScriptApplication.Identifier);
            }

            return refreshedNativeScriptIds;
        }

        private RemoteDebuggingSocketData GetRemoteSocketData(string socketName)
        {
            // Both requests share one socket connection: the version request is sent first, then
            // the target request. The using block closes the socket whether the method returns or
            // throws.
            using (Socket socket = this.adbHelper.OpenAbstractSocket(this.device.Device, socketName))
            {
                var versionJson = this.adbHelper.SendHttpRequest(socket, JsonVersionsHttpRequest, false);
                var targetsJson = this.adbHelper.SendHttpRequest(socket, JsonHttpRequest, false);
                var validTargets = RemoteDebuggingTarget.GetValidTargets(targetsJson);

                var socketData = new RemoteDebuggingSocketData() { SocketName = socketName, VersionsJson = versionJson, ValidTargets = validTargets };
                return socketData;
            }
        }

        private void LogDebugException(Exception exception)
        {
            this.device.Logger.LogDebug(exception);
        }

        /// <summary>
        /// Wrapping the factory in a Lazy shows whether this call created the value. When the key
        /// already exists, GetOrAdd returns the stored instance without calling the delegate,
        /// IsValueCreated stays false, and no event is raised. The cast requires the stored entry
        /// to be of the type this caller's factory produces.
        /// </summary>
        private TApplication GetOrAddApplication<TApplication>(string identifier, Func<TApplication> factory)
            where TApplication : IInspectableApplication
        {
            var lazyProvider = new Lazy<TApplication>(factory);
            var connectedApplication = this.connectedApplications.GetOrAdd(identifier, key => lazyProvider.Value);
            if (lazyProvider.IsValueCreated)
            {
                this.RaiseApplicationConnected(connectedApplication);
            }

            return (TApplication)connectedApplication;
        }

        private void RemoveApplication(string identifier)
        {
            IInspectableApplication application;
            // TryRemove hands the instance to one caller only, so the event and Dispose happen
            // once per entry. The event is raised before Dispose, so handlers still see a live
            // object.
            if (this.connectedApplications.TryRemove(identifier, out application))
            {
                this.RaiseApplicationDisconnected(application);
                application.Dispose();
            }
        }

        private void RaiseApplicationConnected(IInspectableApplication application)
        {
            EventHelper.RaiseEvent(this, this.ApplicationConnected, () => new System.EventArgs<IInspectableApplication>(application));
        }

        private void RaiseApplicationDisconnected(IInspectableApplication application)
        {
            EventHelper.RaiseEvent(this, this.ApplicationDisconnected, () => new System.EventArgs<IInspectableApplication>(application));
        }

        /// <summary>
        /// Holds the result of querying one devtools socket: the raw version JSON and the targets
        /// parsed from the target list.
        /// </summary>
        private class RemoteDebuggingSocketData
        {
            public string SocketName { get; set; }

            public string VersionsJson { get; set; }

            public IEnumerable<RemoteDebuggingTarget> ValidTargets { get; set; }
        }
    }
}
