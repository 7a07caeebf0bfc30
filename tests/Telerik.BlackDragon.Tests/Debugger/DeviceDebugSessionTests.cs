/*
 * Runs the debugger's V8 and WebKit debug processes against scripted device ends, then checks two
 * socket transports over real loopback connections. Each debug test builds a temporary project and
 * starts the process with a sleeping shell script as its host. It then drives the process by
 * pushing protocol messages through a fake IConnection, while TaskCompletionSources capture the
 * process's events. Within bounds every wait to Timeout milliseconds, so a missing event fails the
 * test instead of hanging it. The transport tests load the Android transport types by name through
 * reflection and feed them raw bytes from the app's end of a socket pair.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.DebuggerEngine;
using Telerik.BlackDragon.Client.DebuggerEngine.V8;
using Telerik.BlackDragon.Client.DebuggerEngine.WebKit;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// A debug session with an app on a device: the app's scripts become modules of the project's
    /// files, a breakpoint binds once its script is loaded, and a break on it stops the session.
    /// A NativeScript app on Android speaks the V8 debug protocol, a web view the WebKit one.
    /// </summary>
    public class DeviceDebugSessionTests : IDisposable
    {
        /// <summary>
        /// Milliseconds that Within waits for any awaited event before failing the test; 10000 is
        /// ten seconds.
        /// </summary>
        private const int Timeout = 10000;
        private readonly string projectFolder;
        private readonly string hostProgram;

        public DeviceDebugSessionTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own folder under
            // the temp path, made distinct by a 32-digit GUID.
            this.projectFolder = Path.Combine(Path.GetTempPath(), "v8session-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(this.projectFolder, "app"));
            File.WriteAllText(Path.Combine(this.projectFolder, "app", "main.js"), "var a = 1;\nvar b = 2;\nvar c = a + b;\n");
            File.WriteAllText(Path.Combine(this.projectFolder, "app", "lib.js"), "var d = 4;\n");

            // The session's host process: it only has to live until the session ends.
            this.hostProgram = Path.Combine(this.projectFolder, "host.sh");
            File.WriteAllText(this.hostProgram, "#!/bin/sh\nsleep 60\n");
            // chmod makes the script executable for Start, so the tests need a Unix-like host with
            // chmod and /bin/sh; WaitForExit makes sure the mode is set before any test starts the
            // script.
            Process.Start("chmod", "+x " + this.hostProgram).WaitForExit();
        }

        public void Dispose()
        {
            // The recursive delete removes the sources and the host script together after each
            // test.
            Directory.Delete(this.projectFolder, true);
        }

        [Fact]
        public async Task BreakpointBindsOnceItsScriptLoadsAndStops()
        {
            var connection = new V8Connection();
            // The Debuggable pairs the fake connection with the Android platform and this
            // framework, which the class summary ties to the V8 protocol; the helpers and registry
            // are set as properties before Start.
            var process = new V8DebugProcess(new Debuggable(connection, DevicePlatform.Android, ProjectFramework.NativeScript))
            {
                FileSystemHelper = new FileSystemHelper(),
                Logger = new EmptyLogger(),
                SourceMapRegistry = new SourceMapRegistry { FileSystemHelper = new FileSystemHelper(), Logger = new EmptyLogger() },
            };

            // Each event completes its own source once; TrySetResult ignores repeats, so a second
            // ModuleLoaded or BreakpointBound does not throw inside the handler.
            var moduleLoaded = new TaskCompletionSource<IModule>();
            var bindFailed = new TaskCompletionSource<IBreakpoint>();
            var bound = new TaskCompletionSource<IBreakpointBinding>();
            var hit = new TaskCompletionSource<IBreakpointBinding>();
            process.ModuleLoaded += (s, e) => moduleLoaded.TrySetResult(e.Value);
            process.BreakpointBindFailure += (s, e) => bindFailed.TrySetResult(e.Value);
            process.BreakpointBound += (s, e) => bound.TrySetResult(e.Value);
            process.BreakpointHit += (s, e) => hit.TrySetResult(e.Value);

            // Start gets the host script and the project folder, and the module assertions below
            // show that device script URLs are mapped into that folder.
            Assert.True(process.Start(this.hostProgram, this.projectFolder));
            try
            {
                var fileName = Path.Combine(this.projectFolder, "app", "main.js");
                // The breakpoint as IProcess.AddBreakpoint makes it, less the IDE's check of the line.
                var breakpoint = new DebugBreakpoint(process)
                {
                    FileName = fileName,
                    Location = new SourceSpan(2, 2, 0, 9, SourcePositionType.ZeroBased),
                    BreakOn = new BreakOn(BreakOnKind.Always, 0),
                    IsEnabled = true,
                };
                // No script has been reported yet, because the fake holds back its reply to the
                // scripts request, so this first bind has nothing to bind to and must raise
                // BreakpointBindFailure with this same breakpoint.
                await breakpoint.BindAsync();
                Assert.Same(breakpoint, await Within(bindFailed.Task));

                // The device reports its script only now; its URL names the project file below
                // the app's folder on the device.
                connection.ReleaseScripts();
                var module = await Within(moduleLoaded.Task);
                Assert.Equal(fileName, module.FullName);
                // The module id is the held reply's numeric script id 17, as text.
                Assert.Equal("17", module.Id);
                // Binding again, now that the script is known, sends a setbreakpoint request, and
                // the fake answers it with breakpoint number 3.
                await breakpoint.BindAsync();

                var binding = await Within(bound.Task);
                Assert.Same(breakpoint, binding.Breakpoint);
                // The binding's id is the fake's breakpoint number 3 as text, which the break
                // event below refers to.
                Assert.Equal("3", binding.Id);
                JObject request;
                Assert.True(connection.Requests.TryGetValue("setbreakpoint", out request));
                Assert.Equal(17, (int)request["arguments"]["target"]);
                Assert.Equal(2, (int)request["arguments"]["line"]);

                // A break event whose breakpoints list holds 3 must resolve to the binding with id
                // "3" and count exactly one hit.
                connection.Push("{\"seq\":90,\"type\":\"event\",\"event\":\"break\",\"body\":{\"sourceLine\":2,\"sourceColumn\":0,\"breakpoints\":[3]}}");
                Assert.Same(binding, await Within(hit.Task));
                Assert.Equal(1, binding.HitCount);
            }
            finally
            {
                // Terminating in finally ends the session even when an assertion above failed.
                process.Terminate(true);
            }

            // HasExited is checked after the finally, so it reports on the terminate the finally
            // just performed.
            Assert.True(process.HasExited);
        }

        [Fact]
        public async Task WebViewBreakpointBindsAndStops()
        {
            var connection = new WebKitConnection();
            // The iOS platform with this framework gives a WebKit debug process over the same kind
            // of scripted connection.
            var process = new WebKitDebugProcess(new Debuggable(connection, DevicePlatform.iOS, ProjectFramework.Cordova))
            {
                FileSystemHelper = new FileSystemHelper(),
                Logger = new EmptyLogger(),
                SourceMapRegistry = new SourceMapRegistry { FileSystemHelper = new FileSystemHelper(), Logger = new EmptyLogger() },
            };

            var moduleLoaded = new TaskCompletionSource<IModule>();
            var laterModuleLoaded = new TaskCompletionSource<IModule>();
            var bound = new TaskCompletionSource<IBreakpointBinding>();
            var hit = new TaskCompletionSource<IBreakpointBinding>();
            // The first ModuleLoaded goes to moduleLoaded and any later one to laterModuleLoaded,
            // so the two scriptParsed pushes below can be checked one at a time.
            process.ModuleLoaded += (s, e) => (moduleLoaded.Task.IsCompleted ? laterModuleLoaded : moduleLoaded).TrySetResult(e.Value);
            process.BreakpointBound += (s, e) => bound.TrySetResult(e.Value);
            process.BreakpointHit += (s, e) => hit.TrySetResult(e.Value);

            Assert.True(process.Start(this.hostProgram, this.projectFolder));
            try
            {
                // Breakpoints are switched on once the debugger is enabled.
                var active = await Within(connection.Received("Debugger.setBreakpointsActive"));
                Assert.True((bool)active["params"]["active"]);

                // The first script's URL, query included, teaches the session the server's base URL, which
                // later scripts are mapped below.
                connection.Push("{\"method\":\"Debugger.scriptParsed\",\"params\":{\"scriptId\":\"41\",\"url\":\"http://localhost:8080/www/app/main.js?v=2\"}}");
                var fileName = Path.Combine(this.projectFolder, "app", "main.js");
                var module = await Within(moduleLoaded.Task);
                Assert.Equal(fileName, module.FullName);
                connection.Push("{\"method\":\"Debugger.scriptParsed\",\"params\":{\"scriptId\":\"42\",\"url\":\"http://localhost:8080/www/app/lib.js\"}}");
                Assert.Equal(Path.Combine(this.projectFolder, "app", "lib.js"), (await Within(laterModuleLoaded.Task)).FullName);

                var breakpoint = new DebugBreakpoint(process)
                {
                    FileName = fileName,
                    Location = new SourceSpan(1, 1, 0, 9, SourcePositionType.ZeroBased),
                    BreakOn = new BreakOn(BreakOnKind.Always, 0),
                    IsEnabled = true,
                };
                await breakpoint.BindAsync();
                var binding = await Within(bound.Task);
                Assert.Equal("41:1:0", binding.Id);
                // Received completes whether the request came before or after this call, because
                // both sides take the same source from GetOrAdd.
                var request = await Within(connection.Received("Debugger.setBreakpoint"));
                Assert.Equal("41", (string)request["params"]["location"]["scriptId"]);
                Assert.Equal(1, (int)request["params"]["location"]["lineNumber"]);

                // No call frames are given, so the pause must be matched to the binding through
                // hitBreakpoints alone.
                connection.Push("{\"method\":\"Debugger.paused\",\"params\":{\"callFrames\":[],\"reason\":\"other\",\"hitBreakpoints\":[\"41:1:0\"]}}");
                Assert.Same(binding, await Within(hit.Task));
            }
            finally
            {
                // Terminating in finally ends the session even if an assertion failed.
                process.Terminate(true);
            }
        }

        [Fact]
        public async Task TheAppsDebugSocketClosingClosesItsConnectionAfterItsLastMessage()
        {
            using (var app = new Sockets())
            {
                // The TcpSocketConnection is created by reflection around our end of the socket
                // pair.
                var connection = (IConnection)Activator.CreateInstance(AndroidType("TcpSocketConnection"), app.Ours);
                var message = new TaskCompletionSource<string>();
                var closed = new TaskCompletionSource<bool>();
                connection.MessageReceived += (s, e) => message.TrySetResult(e.Value);
                connection.Closed += (s, e) => closed.TrySetResult(true);

                // Content-Length:2 announces the two-byte body {}, so the connection must cut
                // exactly one message from the stream.
                app.Theirs.Send(Encoding.UTF8.GetBytes("Content-Length:2\r\n\r\n{}"));
                // Closing right after the send puts the end of the stream just behind the message;
                // the connection must still deliver {} and then raise Closed.
                app.Theirs.Close();

                Assert.Equal("{}", await Within(message.Task));
                Assert.True(await Within(closed.Task));
            }
        }

        [Fact]
        public async Task AWebViewMessageWithACharacterAcrossTwoReadsArrivesWhole()
        {
            using (var page = new Sockets())
            {
                // The prefix {"value":" is 10 bytes and 4085 filler bytes follow it, so the two
                // UTF-8 bytes of é sit at payload offsets 4095 and 4096, one on each side of a
                // 4096-byte boundary; the payload is 4099 bytes in all.
                var text = "{\"value\":\"" + new string('a', 4085) + "\u00e9\"}";
                var payload = Encoding.UTF8.GetBytes(text);
                // The frame is sent before the proxy exists, so its bytes wait in the socket; the
                // two bytes after 126 give the payload length high byte first, so 4099 is sent as
                // 16 and 3.
                page.Theirs.Send(new byte[] { 0x81, 126, (byte)(payload.Length >> 8), (byte)payload.Length }.Concat(payload).ToArray());

                var message = new TaskCompletionSource<string>();
                // The WebSocketProxy is built by reflection on our end with an empty callback and
                // a message callback, and only the message callback is observed.
                Activator.CreateInstance(AndroidType("WebSocketProxy"), page.Ours, () => { }, (Action<string>)(m => message.TrySetResult(m)));

                // Equality with the original text shows that é was rebuilt from both halves rather
                // than replaced or split.
                Assert.Equal(text, await Within(message.Task));
            }
        }

        /// <summary>
        /// GetType with throwOnError true makes a missing type fail with an exception that names
        /// it, instead of passing null to Activator.
        /// </summary>
        private static Type AndroidType(string name)
        {
            return typeof(Telerik.BlackDragon.Client.Mobile.Android.AndroidDevice).Assembly.GetType("Telerik.BlackDragon.Client.Mobile.Android.WebInspector." + name, true);
        }

        /// <summary>
        /// Two ends of a local TCP connection: ours, as the debugger opens it, and the app's.
        /// </summary>
        private class Sockets : IDisposable
        {
            public Sockets()
            {
                // Port 0 lets the system choose a free loopback port, which is read back through
                // LocalEndpoint.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                this.Theirs = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Connect completes against the listener's backlog before AcceptSocket is called,
                // so both calls can run in order on one thread.
                this.Theirs.Connect(listener.LocalEndpoint);
                this.Ours = listener.AcceptSocket();
                // The listener stops once its single connection is accepted, and the accepted
                // socket stays open.
                listener.Stop();
            }

            public Socket Ours { get; }

            public Socket Theirs { get; }

            public void Dispose()
            {
                this.Theirs.Close();
                this.Ours.Close();
            }
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // WhenAny returns whichever task finishes first; if the delay wins, Assert.Same fails
            // as a timeout instead of letting the test hang.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Timeout)));
            // Awaiting the finished task returns its value or rethrows its exception.
            return await task;
        }

        /// <summary>
        /// The app's end of the V8 debug protocol: answers each request as V8 does, holding back
        /// the script list until the test releases it.
        /// </summary>
        private class V8Connection : IConnection
        {
            /// <summary>
            /// Completed by ReleaseScripts; the scripts reply is chained onto it, so it goes out
            /// once both the request has arrived and the test has released it, in either order.
            /// </summary>
            private readonly TaskCompletionSource<bool> scriptsReleased = new TaskCompletionSource<bool>();

            public event EventHandler Closed;

            public event EventHandler<EventArgs<Exception>> Faulted;

            public event EventHandler<EventArgs<string>> MessageReceived;

            /// <summary>
            /// Holds the last request of each command, overwritten when a command repeats, for the
            /// V8 test to inspect after binding.
            /// </summary>
            public ConcurrentDictionary<string, JObject> Requests { get; } = new ConcurrentDictionary<string, JObject>();

            public void ReleaseScripts()
            {
                this.scriptsReleased.TrySetResult(true);
            }

            public void Push(string message)
            {
                // Raising MessageReceived on a pool thread makes each reply arrive after SendAsync
                // has returned, rather than inside the process's own send call.
                Task.Run(() => this.MessageReceived?.Invoke(this, new EventArgs<string>(message)));
            }

            public Task SendAsync(string message)
            {
                var request = JObject.Parse(message);
                var command = (string)request["command"];
                this.Requests[command] = request;
                var seq = (int)request["seq"];
                // Every response echoes the request's seq as request_seq and uses seq + 1000 as
                // its own, so request 4 gets response seq 1004; the head is left open so that each
                // case can append its body and the closing brace.
                var head = "{\"seq\":" + (seq + 1000) + ",\"type\":\"response\",\"request_seq\":" + seq + ",\"command\":\"" + command + "\",\"success\":true,\"running\":true";
                switch (command)
                {
                    case "scripts":
                        // The script list has one script, id 17, whose URL ends in
                        // files/app/main.js, and the test expects it to map to app/main.js under
                        // the project folder.
                        this.scriptsReleased.Task.ContinueWith(t => this.Push(head +
                            ",\"body\":[{\"handle\":5,\"type\":\"script\",\"id\":17,\"name\":\"file:///data/data/org.example.app/files/app/main.js\",\"lineCount\":3}],\"refs\":[]}"));
                        break;
                    case "setbreakpoint":
                        this.Push(head + ",\"body\":{\"type\":\"scriptId\",\"breakpoint\":3,\"line\":2,\"column\":0}}");
                        break;
                    default:
                        // Any other command gets a bare successful response with no body.
                        this.Push(head + "}");
                        break;
                }

                // The send itself completes at once, because Push has already queued the reply.
                return Task.FromResult(0);
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// A web view's end of the WebKit remote protocol: answers every request, giving a
        /// breakpoint an id made of its script and line.
        /// </summary>
        private class WebKitConnection : IConnection
        {
            /// <summary>
            /// There is one completion source per method, made by whichever of Received or
            /// SendAsync reaches it first; only the first request of a method is kept, because
            /// TrySetResult ignores later ones.
            /// </summary>
            private readonly ConcurrentDictionary<string, TaskCompletionSource<JObject>> requests = new ConcurrentDictionary<string, TaskCompletionSource<JObject>>();

            public event EventHandler Closed;

            public event EventHandler<EventArgs<Exception>> Faulted;

            public event EventHandler<EventArgs<string>> MessageReceived;

            public Task<JObject> Received(string method)
            {
                // A method that is never requested leaves this task pending, and Within then turns
                // that into a timeout.
                return this.requests.GetOrAdd(method, key => new TaskCompletionSource<JObject>()).Task;
            }

            public void Push(string message)
            {
                Task.Run(() => this.MessageReceived?.Invoke(this, new EventArgs<string>(message)));
            }

            public Task SendAsync(string message)
            {
                var request = JObject.Parse(message);
                var method = (string)request["method"];
                var result = "{}";
                if (method == "Debugger.setBreakpoint")
                {
                    var location = request["params"]["location"];
                    // Ids are built from the request's own location, so scriptId 41, lineNumber 1
                    // and columnNumber 0 give 41:1:0.
                    result = "{\"breakpointId\":\"" + location["scriptId"] + ":" + location["lineNumber"] + ":" + location["columnNumber"] + "\"}";
                }

                // Each reply reuses the request's numeric id and carries a result that is an empty
                // object for everything but setBreakpoint.
                this.Push("{\"id\":" + request["id"] + ",\"result\":" + result + "}");
                // The request is recorded after its reply is queued, and both steps happen before
                // SendAsync returns.
                this.requests.GetOrAdd(method, key => new TaskCompletionSource<JObject>()).TrySetResult(request);
                return Task.FromResult(0);
            }

            public void Dispose()
            {
            }
        }
    }
}
