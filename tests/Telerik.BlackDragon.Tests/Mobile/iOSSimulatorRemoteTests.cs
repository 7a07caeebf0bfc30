/*
 * Tests that the iOS simulator remote service raises its disconnect event once the Mac server it
 * launched on starts refusing requests. Every HttpClient the service gets wraps one fake handler,
 * which records each request in order and answers from a shared alive flag.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Common.Settings.Implementations;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Mobile
{
    public class iOSSimulatorRemoteTests
    {
        /// <summary>
        /// The simulator server on the Mac: records each request and accepts it while it is alive.
        /// </summary>
        private class MacServer : HttpMessageHandler
        {
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

            /// <summary>
            /// Volatile because the test thread writes it while SendAsync may read it on other
            /// threads.
            /// </summary>
            public volatile bool IsAlive = true;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                this.Requests.Enqueue(request.Method + " " + request.RequestUri.PathAndQuery);
                // Answers 200 while alive and 503 once the test sets the flag to false.
                return Task.FromResult(new HttpResponseMessage(this.IsAlive ? HttpStatusCode.OK : HttpStatusCode.ServiceUnavailable));
            }
        }

        [Fact]
        public async Task ALaunchedSimulatorIsDisconnectedOnceItsServerStopsAnswering()
        {
            var server = new MacServer();
            // The settings type is found by name through reflection; Single fails the test if no
            // type, or more than one, has that name.
            var settingType = typeof(iOSSimulatorRemoteService).Assembly.GetTypes().Single(type => type.Name == "SimulatorRemoteServerSettings");
            var setting = Activator.CreateInstance(settingType);
            settingType.GetProperty("RemoteServerAddress").SetValue(setting, new Uri("http://mac.local:8080"));
            var settings = new SettingsImplementation();
            settings.Set(settingType, setting);
            var service = new iOSSimulatorRemoteService
            {
                HttpClientFactory = Answers<IHttpClientFactory>.With(call => new HttpClient(server, false)),
                UserSettingsService = Answers<IUserSettingsService>.With(call => Task.FromResult<ISettings>(settings)),
            };
            var connected = 0;
            service.SimulatorConnected += (sender, e) => connected++;

            await service.Launch("com.example.app", DeviceFamily.IPad, new MemoryStream(new byte[] { 1, 2, 3 }));
            var disconnected = new TaskCompletionSource<bool>();
            // Subscribed before the flag flips, so no disconnect raised after it is missed.
            service.SimulatorDisconnected += (sender, e) => disconnected.TrySetResult(true);
            server.IsAlive = false;

            Assert.Equal(1, connected);
            // WhenAny returns the delay task if no disconnect arrives within 10 seconds, which
            // fails Assert.Same.
            Assert.Same(disconnected.Task, await Task.WhenAny(disconnected.Task, Task.Delay(10000)));
            Assert.Equal("POST /launch?appId=com.example.app&deviceFamily=IPad", server.Requests.First());
            Assert.Equal("GET /isAlive", server.Requests.Last());
        }
    }
}
