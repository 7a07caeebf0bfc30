/*
 * Runs the Android device discovery against a local TCP server that speaks enough of the adb host
 * protocol, then checks what it reports about the one emulator. Compose points the discovery at
 * the server through ANDROID_ADB_SERVER_PORT and builds it in a MEF container. It feeds
 * DeviceFound and DeviceLost into an event queue and a completion source. The server lists the
 * emulator for track-devices and routes shell commands to a per-test function. It holds back
 * logcat output and the device-loss notice until the test releases them, so the test controls when
 * those arrive. Every wait is bounded so a missing answer fails instead of hanging.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Android;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Xunit;
using Telerik.BlackDragon.Tests.Fakes;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// Android devices as the discovery finds them through an adb server; here the server is a
    /// 127.0.0.1 listener speaking the adb host protocol, with one emulator attached.
    /// </summary>
    public class AndroidDeviceDiscoveryTests
    {
        /// <summary>
        /// The one serial the server lists and the only one it accepts a transport to; the tests
        /// expect it back as the device Identifier.
        /// </summary>
        private const string Serial = "emulator-5554";

        /// <summary>
        /// Upper bound for each wait on the discovery or a queue; a missed answer shows as a false
        /// TryTake or a lost WhenAny.
        /// </summary>
        private static readonly TimeSpan wait = TimeSpan.FromSeconds(15);
        /// <summary>
        /// An adb server: "host:track-devices" lists the emulator until LoseDevice; shell commands
        /// on the emulator get the answer the function gives; logcat prints its lines once released.
        /// </summary>
        private class FakeAdbServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS pick a free loopback port, read back through Port after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Func<string, string> shell;
            private readonly string[] logLines;
            /// <summary>
            /// Every accepted connection is kept so Dispose can close it, which ends serving
            /// threads blocked in reads or writes.
            /// </summary>
            private readonly ConcurrentBag<TcpClient> clients = new ConcurrentBag<TcpClient>();
            /// <summary>
            /// Set by LoseDevice to end the device list on the tracking connection; closing, below,
            /// releases every connection thread parked at Dispose.
            /// </summary>
            private readonly ManualResetEventSlim deviceLost = new ManualResetEventSlim();
            private readonly ManualResetEventSlim closing = new ManualResetEventSlim();

            /// <summary>
            /// Logcat connections write their lines only after the test sets this, so the test can
            /// subscribe to the log first.
            /// </summary>
            public readonly ManualResetEventSlim LogcatReleased = new ManualResetEventSlim();
            /// <summary>
            /// Shell commands in arrival order, with the shell: prefix removed, for the tests to
            /// check what the discovery sent.
            /// </summary>
            public readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();

            public FakeAdbServer(Func<string, string> shell, params string[] logLines)
            {
                this.shell = shell;
                this.logLines = logLines;
                this.listener.Start();
                // Accepting runs on a background thread so the constructor returns at once and no
                // connection thread keeps the test process alive.
                new Thread(this.Accept) { IsBackground = true }.Start();
            }

            public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;

            public void LoseDevice() => this.deviceLost.Set();

            /// <summary>
            /// Setting closing first releases threads waiting on it; stopping the listener then
            /// makes AcceptTcpClient throw, which ends Accept.
            /// </summary>
            public void Dispose()
            {
                this.closing.Set();
                this.listener.Stop();
                foreach (var client in this.clients)
                {
                    client.Close();
                }
            }

            /// <summary>
            /// Loops until the listener stops, giving each connection its own background thread so
            /// a long-lived tracking or logcat connection does not block later requests.
            /// </summary>
            private void Accept()
            {
                try
                {
                    while (true)
                    {
                        var client = this.listener.AcceptTcpClient();
                        this.clients.Add(client);
                        new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            /// <summary>
            /// Serves one request per connection: track-devices keeps its connection open, a
            /// transport to the emulator is followed by exactly one shell command, and anything
            /// else gets FAIL with a framed message.
            /// </summary>
            private void Serve(TcpClient client)
            {
                try
                {
                    var stream = client.GetStream();
                    var request = ReadRequest(stream);
                    if (request == "host:track-devices")
                    {
                        // OKAY, then a length-framed device list: serial, tab, device and newline
                        // make 21 characters, so the frame is 0015 followed by the text.
                        Write(stream, "OKAY" + Framed(Serial + "\tdevice\n"));
                        WaitHandle.WaitAny(new[] { this.deviceLost.WaitHandle, this.closing.WaitHandle });
                        // Once the device is lost or the server closes, an empty frame, 0000,
                        // reports an empty device list; the connection then stays open until
                        // Dispose.
                        Write(stream, Framed(string.Empty));
                        this.closing.Wait();
                        return;
                    }

                    // A transport to any other serial is refused as a device the server does not
                    // have.
                    if (request != "host:transport:" + Serial)
                    {
                        Write(stream, "FAIL" + Framed("device not found"));
                        return;
                    }

                    Write(stream, "OKAY");
                    // The command arrives as a second framed request starting with shell:,
                    // stripped before recording and dispatch.
                    var command = ReadRequest(stream).Substring("shell:".Length);
                    this.Commands.Enqueue(command);
                    // The second OKAY acknowledges the shell service; raw output follows with no
                    // length prefix, and for ordinary commands the close in finally marks its end.
                    Write(stream, "OKAY");
                    if (command.StartsWith("logcat"))
                    {
                        // Logcat output waits for release, is sent once as newline-terminated
                        // lines, and the stream stays open as a running logcat would.
                        WaitHandle.WaitAny(new[] { this.LogcatReleased.WaitHandle, this.closing.WaitHandle });
                        Write(stream, string.Join("\n", this.logLines) + "\n");
                        this.closing.Wait();
                        return;
                    }

                    // A null answer from the shell function is sent as empty output.
                    Write(stream, this.shell(command) ?? string.Empty);
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                finally
                {
                    client.Close();
                }
            }

            /// <summary>
            /// Prefixes the text with its length as four uppercase hex digits, so "device not
            /// found", 16 characters, becomes 0010device not found; length counts characters, which
            /// matches bytes for the ASCII texts framed here.
            /// </summary>
            private static string Framed(string text) => text.Length.ToString("X4") + text;

            private static void Write(Stream stream, string text)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }

            private static string ReadRequest(Stream stream)
            {
                // Reads the four-hex-digit length, then exactly that many request bytes;
                // "host:track-devices" is 18 characters, so it arrives as 0012 and then the text.
                int length = Convert.ToInt32(Encoding.ASCII.GetString(ReadExactly(stream, 4)), 16);
                return Encoding.UTF8.GetString(ReadExactly(stream, length));
            }

            private static byte[] ReadExactly(Stream stream, int length)
            {
                var data = new byte[length];
                // Read may return fewer bytes than asked, so reading repeats until the buffer is
                // full; a return of 0 means the peer closed and becomes an IOException that Serve
                // catches.
                for (int read = 0, count; read < length; read += count)
                {
                    if ((count = stream.Read(data, read, length - read)) <= 0)
                    {
                        throw new IOException("closed");
                    }
                }

                return data;
            }
        }

        // The Cordova companion app's identifier, as the (internal) companion class holds it.
        private static readonly string CordovaCompanionId = (string)typeof(AndroidDevice).Assembly
            .GetType("Telerik.BlackDragon.Client.Mobile.Android.AndroidCordovaIonApplication").GetField("ApplicationIdentifier").GetRawConstantValue();

        /// <summary>
        /// Shell answers of the emulator: getprop gives maker, model, release and characteristics,
        /// and the package list has the companion app, an old-protocol app and a current one. The
        /// old app is checked first because the general broadcast case would also match it; it gets
        /// only result=1, others result=3 with JSON data. Any other command gets empty output.
        /// </summary>
        private static string Device(string command)
        {
            switch (command)
            {
                case "getprop":
                    return "[ro.product.manufacturer]: [Acme]\n[ro.product.model]: [Tab 7]\n[ro.build.version.release]: [4.4.2]\n[ro.build.characteristics]: [tablet,nosdcard]\n";
                case "pm list packages -f":
                    return "package:/data/app/" + CordovaCompanionId + "-1.apk=" + CordovaCompanionId + "\npackage:/data/app/com.example.old-1.apk=com.example.old\npackage:/data/app/com.example.app-1.apk=com.example.app\n";
                default:
                    if (command.Contains("com.telerik.IsLiveSyncSupported") && command.Contains("com.example.old"))
                    {
                        return "Broadcasting: Intent { act=com.telerik.IsLiveSyncSupported flg=0x10 (has extras) }\nBroadcast completed: result=1\n";
                    }

                    if (command.Contains("com.telerik.IsLiveSyncSupported"))
                    {
                        return "Broadcasting: Intent { act=com.telerik.IsLiveSyncSupported flg=0x10 (has extras) }\nBroadcast completed: result=3, data=\"{\"ProtocolVersion\":3,\"Configuration\":\"Release\"}\"\n";
                    }

                    return string.Empty;
            }
        }

        /// <summary>
        /// Composes the discovery as the package's container does and hands back the devices it
        /// finds and loses.
        /// </summary>
        private static CompositionContainer Compose(FakeAdbServer server, BlockingCollection<string> events, TaskCompletionSource<IMobileDevice> found)
        {
            // Set before composing so the discovery connects to this server's port; the variable
            // is process-wide.
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", server.Port.ToString());
            // Only AndroidDeviceDiscovery is in the catalog; the exported values below fill its
            // imports.
            var container = new CompositionContainer(new TypeCatalog(typeof(AndroidDeviceDiscovery)));
            container.ComposeExportedValue(Answers<IApplicationService>.Nothing());
            container.ComposeExportedValue(Answers<ILogger>.Nothing());
            container.ComposeExportedValue(new SynchronizationContext());
            container.ComposeExportedValue(TaskScheduler.Default);
            ServiceLocator.Current = new CompositionServiceLocator(container);

            var discovery = container.GetExportedValue<IDeviceDiscovery>();
            // found completes on the first DeviceFound; TrySetResult keeps a later one from
            // throwing.
            discovery.DeviceFound += (sender, e) => { events.Add("found " + e.Value.Identifier); found.TrySetResult(e.Value); };
            discovery.DeviceLost += (sender, e) => events.Add("lost " + e.Value.Identifier);
            return container;
        }

        [Fact]
        public async Task AnEmulatorOnTheAdbServerIsFoundWithItsPropertiesLogsAndLoss()
        {
            // Two console lines, a chromium console message and a JS line, plus one dalvikvm line
            // that the device log is expected to leave out.
            var logLines = new[]
            {
                "I/chromium( 2101): [INFO:CONSOLE(2)] \"ready\", source: file:///data/data/com.example.app/files/12590FAA-5EDD-4B12-856D-F52A0A1599F2/app/index.html (2)",
                "I/JS      ( 2101): tapped",
                "D/dalvikvm( 2101): GC_CONCURRENT freed 2048K",
            };
            var events = new BlockingCollection<string>();
            var found = new TaskCompletionSource<IMobileDevice>();
            using (var server = new FakeAdbServer(Device, logLines))
            using (Compose(server, events, found))
            {
                // WhenAny returns whichever task finishes first, so getting found.Task back means
                // the device was reported within the timeout.
                Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(wait)));
                var device = found.Task.Result;

                Assert.Equal(Serial, device.Identifier);
                Assert.Equal("Acme", device.Vendor);
                Assert.Equal("Tab 7", device.Model);
                // getprop's release 4.4.2 is expected as Version 4.4.2, and IsTablet as true, with
                // tablet among the listed characteristics.
                Assert.Equal(new Version(4, 4, 2), device.Version);
                Assert.True(device.IsTablet);
                Assert.True(device.IsEmulator);
                // The package list holds the Cordova companion, so Cordova reports it installed
                // while NativeScript does not.
                Assert.True(await device.IsIonApplicationInstalledAsync(ProjectFramework.Cordova));
                Assert.False(await device.IsIonApplicationInstalledAsync(ProjectFramework.NativeScript));

                // Only the console lines reach the device log, as the output pane shows them.
                var logs = new BlockingCollection<string>();
                // Subscribing before releasing logcat makes sure no line arrives unheard.
                device.LogReceiver.LogReceived += (sender, e) => logs.Add(e.Tag + "|" + e.Message);
                server.LogcatReleased.Set();
                Assert.True(logs.TryTake(out var first, wait));
                Assert.True(logs.TryTake(out var second, wait));
                // The chromium line is expected as its quoted message, "at file:" and the path
                // from app/ on with the line number, instead of the full file URL.
                Assert.Equal("chromium|\"ready\" at file: app/index.html (2)", first);
                Assert.Equal("JS      |tapped", second);
                // Half a second with nothing more shows the dalvikvm line was dropped.
                Assert.False(logs.TryTake(out _, TimeSpan.FromMilliseconds(500)));

                server.LoseDevice();
                // The found event was queued at discovery, so the two takes read found and then
                // lost, in order.
                Assert.True(events.TryTake(out var firstEvent, wait));
                Assert.True(events.TryTake(out var secondEvent, wait));
                Assert.Equal(new[] { "found " + Serial, "lost " + Serial }, new[] { firstEvent, secondEvent });
            }
        }

        [Fact]
        public async Task ADeviceGivingItsReleaseAsABareNumberIsReportedWithThatMajorVersion()
        {
            var events = new BlockingCollection<string>();
            var found = new TaskCompletionSource<IMobileDevice>();
            // Overrides only getprop, which now gives just a bare release of 10 and no other
            // properties; every other command falls back to Device.
            using (var server = new FakeAdbServer(command => command == "getprop" ? "[ro.build.version.release]: [10]\n" : Device(command)))
            using (Compose(server, events, found))
            {
                Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(wait)));
                // A one-part release 10 is expected as Version 10.0, since System.Version cannot
                // parse a lone number.
                Assert.Equal(new Version(10, 0), found.Task.Result.Version);
            }
        }

        [Fact]
        public async Task LiveSyncSettingsComeFromTheAppsBroadcastAnswerOrItsBareResultCode()
        {
            var events = new BlockingCollection<string>();
            var found = new TaskCompletionSource<IMobileDevice>();
            using (var server = new FakeAdbServer(Device))
            using (Compose(server, events, found))
            {
                Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(wait)));
                var device = found.Task.Result;

                // com.example.app is in the package list; its settings come from the broadcast's
                // JSON data: protocol 3, Release.
                var current = await (await device.GetApplicationAsync("com.example.app", ProjectFramework.Cordova)).GetLiveSyncSettingsAsync();
                Assert.Equal(3, current.ProtocolVersion);
                Assert.Equal("Release", current.Configuration);

                // An app of the old protocol answers with no data: its result code is the version.
                var old = await (await device.GetApplicationAsync("com.example.old", ProjectFramework.Cordova)).GetLiveSyncSettingsAsync();
                Assert.Equal(1, old.ProtocolVersion);
                // Debug is the configuration expected when the answer carries no data.
                Assert.Equal("Debug", old.Configuration);

                // The broadcast names the app in single-quoted arguments; this exact command line
                // is what the server must have received.
                Assert.Contains(server.Commands, command => command == "am broadcast -a 'com.telerik.IsLiveSyncSupported' --es 'app-id' 'com.example.app'");
                // An identifier missing from the package list is expected to fail with
                // InvalidOperationException.
                await Assert.ThrowsAsync<InvalidOperationException>(() => device.GetApplicationAsync("com.example.missing", ProjectFramework.Cordova));
            }
        }
    }
}
