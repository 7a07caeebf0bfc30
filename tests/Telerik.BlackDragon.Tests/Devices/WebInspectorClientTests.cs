/*
 * Runs the web inspector client against a peer thread on a loopback listener that speaks its
 * framed RPC. Each message is a 4-byte big-endian length followed by a binary plist, whose
 * WIRFinalMessageKey data is a second binary plist holding __selector and __argument. The peer
 * plays the device side step by step: it reads the client's requests and answers with application
 * and listing reports. Meanwhile the test waits on the client's events with a ten-second limit.
 * LoopbackServices serves every service connection and records each service name asked for, so the
 * tests can count connections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Plists;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Transport;
using iMobileDeviceSharp.WebInspectorRemote;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    public class WebInspectorClientTests
    {
        /// <summary>
        /// Hands out one connection to a 127.0.0.1 listener for any service name.
        /// </summary>
        private sealed class LoopbackServices : IServiceConnectionFactory
        {
            /// <summary>
            /// Port 0 picks a free port; each test starts the listener before building the client
            /// and stops it at the end.
            /// </summary>
            public readonly TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);

            public List<string> Services = new List<string>();

            /// <summary>
            /// Every call opens a new socket to the same listener, whatever the service name, so a
            /// reconnect shows up as a second accept on the peer's side.
            /// </summary>
            public async Task<IStreamConnection> ConnectAsync(string serviceName, bool guarded)
            {
                this.Services.Add(serviceName);
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                await Task.Factory.FromAsync(socket.BeginConnect, socket.EndConnect, this.Listener.LocalEndpoint, null);
                return new SocketConnection(socket);
            }
        }

        private static IDictionary ReadRpc(Stream stream)
        {
            var header = FakeDevice.ReadExactly(stream, 4);
            // The length prefix is big-endian, so it is converted to host order before that many
            // bytes are read.
            var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 0));
            var wrapper = (PListDict)PListRoot.Load(new MemoryStream(FakeDevice.ReadExactly(stream, length))).Root;
            // The inner message is a second binary plist, and its dictionary holds __selector and
            // __argument.
            return new BinaryPlistReader().ReadObject(new MemoryStream(wrapper.GetValue<byte[]>("WIRFinalMessageKey")));
        }

        private static void SendRpc(Stream stream, string selector, IDictionary argument)
        {
            var message = new MemoryStream();
            new BinaryPlistWriter().WriteObject(message, new Dictionary<string, object> { { "__selector", selector }, { "__argument", argument } });
            var payload = new MemoryStream();
            new PListRoot { Root = new PListDict { { "WIRFinalMessageKey", new PListData(message.ToArray()) } } }.Save(payload, PListFormat.Binary);
            // The prefix counts only the outer plist, so a 300-byte payload is sent as 00 00 01
            // 2C.
            var header = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)payload.Length));
            stream.Write(header, 0, 4);
            stream.Write(payload.ToArray(), 0, (int)payload.Length);
        }

        [Fact]
        public async Task ReportsConnectedApplicationsAndTheirWebViews()
        {
            var services = new LoopbackServices();
            // The listener is started before the client exists, so the client's first connect has
            // a listener to reach.
            services.Listener.Start();
            var requests = new List<string>();
            var updated = new TaskCompletionSource<bool>();
            var peer = Task.Run(() =>
            {
                using (var client = services.Listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    // The client's first message must be the identifier report; the peer records
                    // each selector it reads, in order.
                    requests.Add((string)ReadRpc(stream)["__selector"]);
                    // An empty setup report is sent first, and the client has to accept it before
                    // the application list.
                    SendRpc(stream, "_rpc_reportSetup:", new Dictionary<string, object>());
                    // The list holds one application under PID:42, and the client must then ask
                    // for its listing.
                    SendRpc(stream, "_rpc_reportConnectedApplicationList:", new Dictionary<string, object>
                    {
                        { "WIRApplicationDictionaryKey", new Dictionary<string, object> { { "PID:42", SampleApplication() } } }
                    });
                    var listingRequest = ReadRpc(stream);
                    requests.Add((string)listingRequest["__selector"]);
                    // The listing goes back for the identifier that the request named.
                    SendListing(stream, listingRequest);

                    // An update that finds the app still active asks for its listing again.
                    SendRpc(stream, "_rpc_applicationUpdated:", SampleApplication());
                    requests.Add((string)ReadRpc(stream)["__selector"]);
                    // updated is set only after the third selector has been recorded, so the list
                    // is complete when the test checks it.
                    updated.TrySetResult(true);
                    // Keeps the connection open until the client is disposed.
                    stream.Read(new byte[1], 0, 1);
                }
            });

            var viewAdded = new TaskCompletionSource<WebView>();
            var connected = new List<Application>();
            using (var inspector = new WebInspectorClient(services, null))
            {
                // WebViewAdded is hooked as each application connects, so a view added to any
                // connected application reaches viewAdded.
                inspector.ApplicationConnected += (sender, e) =>
                {
                    connected.Add(e.Application);
                    e.Application.WebViewAdded += (s, v) => viewAdded.TrySetResult(v.WebView);
                };

                // Waits for both the first web view and the peer's third request, or ten seconds,
                // and then checks that both arrived.
                await Task.WhenAny(Task.WhenAll(viewAdded.Task, updated.Task), Task.Delay(10000));
                Assert.True(viewAdded.Task.IsCompleted && updated.Task.IsCompleted);
                // Name comes from WIRApplicationNameKey and ApplicationIdentifier from
                // WIRApplicationBundleIdentifierKey in SampleApplication.
                Assert.Equal("Sample", connected.Single().Name);
                Assert.Equal("com.example.sample", connected.Single().ApplicationIdentifier);
                Assert.Same(connected.Single(), inspector.ConnectedApplications.Single());
                // Title and Location come from the listing's WIRTitleKey and WIRURLKey.
                Assert.Equal("Home", viewAdded.Task.Result.Title);
                Assert.Equal("http://localhost/index.html", viewAdded.Task.Result.Location);
            }

            services.Listener.Stop();
            // A single service connection was made, to the web inspector service.
            Assert.Equal(new[] { "com.apple.webinspector" }, services.Services);
            // The listing was asked for twice, once after the application list and once after the
            // update.
            Assert.Equal(new[] { "_rpc_reportIdentifier:", "_rpc_forwardGetListing:", "_rpc_forwardGetListing:" }, requests);
        }

        [Fact]
        public async Task ALostConnectionDisconnectsItsApplicationsAndClosesTheirSocketsThenConnectsAgain()
        {
            var services = new LoopbackServices();
            services.Listener.Start();
            var reconnected = new TaskCompletionSource<string>();
            var socketOpened = new TaskCompletionSource<bool>();
            var peer = Task.Run(() =>
            {
                using (var client = services.Listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    ReadRpc(stream);
                    SendRpc(stream, "_rpc_reportConnectedApplicationList:", new Dictionary<string, object>
                    {
                        { "WIRApplicationDictionaryKey", new Dictionary<string, object> { { "PID:42", SampleApplication() } } }
                    });
                    // Answers the listing request that the client sends after the application
                    // list.
                    SendListing(stream, ReadRpc(stream));
                    // The socket setup for the page; the connection is lost once the client holds the socket.
                    ReadRpc(stream);
                    // The peer waits until the client holds the page socket; leaving the using
                    // block then closes the first connection.
                    socketOpened.Task.Wait();
                }

                // The client's reconnect arrives here as a second accept.
                using (var client = services.Listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    reconnected.TrySetResult((string)ReadRpc(stream)["__selector"]);
                    // Reading one byte keeps the second connection open until the client is
                    // disposed.
                    stream.Read(new byte[1], 0, 1);
                }
            });

            var viewAdded = new TaskCompletionSource<WebView>();
            var disconnected = new TaskCompletionSource<Application>();
            var socketClosed = new TaskCompletionSource<bool>();
            using (var inspector = new WebInspectorClient(services, null))
            {
                inspector.ApplicationConnected += (sender, e) => e.Application.WebViewAdded += (s, v) => viewAdded.TrySetResult(v.WebView);
                inspector.ApplicationDisconnected += (sender, e) => disconnected.TrySetResult(e.Application);

                Assert.Same(viewAdded.Task, await Task.WhenAny(viewAdded.Task, Task.Delay(10000)));
                var socket = await viewAdded.Task.Result.OpenConnectionAsync();
                // Closed is hooked before socketOpened is set, so the close caused by the lost
                // connection cannot come before the handler exists.
                socket.Closed += (sender, e) => socketClosed.TrySetResult(true);
                socketOpened.SetResult(true);

                // The first selector after the reconnect must again be the identifier report.
                Assert.Same(reconnected.Task, await Task.WhenAny(reconnected.Task, Task.Delay(10000)));
                Assert.Equal("_rpc_reportIdentifier:", reconnected.Task.Result);
                // The application lost with the connection is reported as disconnected, under its
                // WIRApplicationIdentifierKey value.
                Assert.Equal("PID:42", disconnected.Task.Result.Identifier);
                // The page socket opened over the lost connection must report Closed.
                Assert.Same(socketClosed.Task, await Task.WhenAny(socketClosed.Task, Task.Delay(10000)));
            }

            services.Listener.Stop();
            // Two entries show that the client asked for the service again after losing it.
            Assert.Equal(new[] { "com.apple.webinspector", "com.apple.webinspector" }, services.Services);
        }

        /// <summary>
        /// Both peers report this one application; WIRIsApplicationActiveKey 1 marks it active for
        /// the update in the first test.
        /// </summary>
        private static Dictionary<string, object> SampleApplication()
        {
            return new Dictionary<string, object>
            {
                { "WIRApplicationIdentifierKey", "PID:42" },
                { "WIRApplicationNameKey", "Sample" },
                { "WIRApplicationBundleIdentifierKey", "com.example.sample" },
                { "WIRIsApplicationActiveKey", 1 }
            };
        }

        private static void SendListing(Stream stream, IDictionary listingRequest)
        {
            SendRpc(stream, "_rpc_applicationSentListing:", new Dictionary<string, object>
            {
                { "WIRApplicationIdentifierKey", (string)((IDictionary)listingRequest["__argument"])["WIRApplicationIdentifierKey"] },
                { "WIRListingKey", new Dictionary<string, object>
                    {
                        { "1", new Dictionary<string, object> { { "WIRPageIdentifierKey", 1 }, { "WIRTitleKey", "Home" }, { "WIRURLKey", "http://localhost/index.html" } } }
                    }
                }
            });
        }
    }
}
