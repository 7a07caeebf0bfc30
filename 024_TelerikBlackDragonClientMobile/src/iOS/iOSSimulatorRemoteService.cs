/*
 * Talks to a remote simulator server over HTTP to launch an app, mirror storage operations,
 * refresh, and poll for liveness. Each call builds a URI from the RemoteServerAddress user setting
 * plus a path and query, sends it with a new HttpClient, and throws on a non-success status.
 * Launch first disconnects any earlier session, then raises SimulatorConnected and starts a
 * polling timer. A failed poll or an explicit DisconnectSimulator stops the timer and raises
 * SimulatorDisconnected.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.NativeEmulatorsWizard;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Mobile.iOS {
    [Export]
    public class iOSSimulatorRemoteService {
        private static readonly TimeSpan pollingInterval = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Serialises access to pollingHandler, so the timer callback and other callers cannot
        /// dispose it at the same time.
        /// </summary>
        private readonly object disconnectSmulatorLock = new object();

        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }
        [Import]
        public IUserSettingsService UserSettingsService { get; set; }
        private IDisposable pollingHandler;

        public event EventHandler SimulatorConnected;
        public event EventHandler SimulatorDisconnected;

        public async Task Launch(string appId, DeviceFamily deviceFamily, Stream content) {
            // Stops any previous polling and raises SimulatorDisconnected even when nothing was
            // connected.
            DisconnectSimulator();
            var query = String.Format("appId={0}&deviceFamily={1}", appId, deviceFamily);
            await SendToRemoteServer("launch", query, HttpMethod.Post, new StreamContent(content));
            // Reached only after the launch upload succeeds. If the request throws, no connected
            // event fires and no polling starts.
            RaiseSimulatorConnected();
            // The server is then asked whether it is alive on each interval, until a check fails
            // or the simulator is disconnected.
            this.pollingHandler = Observable.Interval(pollingInterval).Subscribe(_ => PollSimulatorConnectionCore());
        }

        public Task Save(string path, Stream content) {
            return SendToRemoteServer("storage/save/" + path, String.Empty, HttpMethod.Post, new StreamContent(content));
        }

        public Task Delete(string path) {
            return SendToRemoteServer("storage/" + path, String.Empty, HttpMethod.Delete);
        }

        public Task Rename(string oldPath, string newPath) {
            // The new path travels in the query string, while the old path is part of the URI
            // path.
            return SendToRemoteServer("storage/rename/" + oldPath, "newPath=" + newPath, HttpMethod.Put);
        }

        public Task CreateDirectory(string path) {
            return SendToRemoteServer("storage/createDirectory/" + path, String.Empty, HttpMethod.Post);
        }

        public Task Copy(string source, string destination) {
            // The destination is sent in the query, as with Rename.
            return SendToRemoteServer("storage/copy/" + source, "destination=" + destination, HttpMethod.Put);
        }

        public Task Refresh() {
            return SendToRemoteServer("refresh", String.Empty, HttpMethod.Post, null);
        }

        public void DisconnectSimulator() {
            lock (this.disconnectSmulatorLock) {
                if (this.pollingHandler != null) {
                    this.pollingHandler.Dispose();
                    this.pollingHandler = null;
                }

                // Raised on every call, even with no active polling, and while the lock is held,
                // so handlers run inside the lock.
                RaiseSimulatorDisconnected();
            }
        }

        private Task SendToRemoteServer(string path, string query, HttpMethod method) {
            return SendToRemoteServer(path, query, method, null);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "HttpContent (if specified as parameter) is disposed in the HttpRequestMessage dispose.")]
        private async Task SendToRemoteServer(string path, string query, HttpMethod method, HttpContent content) {
            using (var httpClient = this.HttpClientFactory.CreateHttpClient()) {
                // The setting is read on each request, so a changed server address applies to the
                // next call.
                var settings = await this.UserSettingsService.GetSetting<SimulatorRemoteServerSettings>();

                var uriBuilder = new UriBuilder(settings.RemoteServerAddress);
                // Setting Path and Query replaces any path or query in the configured address.
                uriBuilder.Path = path;
                uriBuilder.Query = query;

                var request = new HttpRequestMessage(method, uriBuilder.Uri);
                request.Content = content;

                var response = await httpClient.SendAsync(request);
                // A non-success status throws HttpRequestException. The poller treats that as loss
                // of the server.
                response.EnsureSuccessStatusCode();
            }
        }

        private async Task PollSimulatorConnectionCore() {
            try {
                await SendToRemoteServer("isAlive", String.Empty, HttpMethod.Get);
            }
            catch (HttpRequestException) {
                DisconnectSimulator();
            }
        }

        private void RaiseSimulatorDisconnected() {
            // Copying the delegate first means a handler unsubscribing between the null check and
            // the call cannot cause a null invocation.
            EventHandler handler = SimulatorDisconnected;

            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseSimulatorConnected() {
            EventHandler handler = SimulatorConnected;

            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
