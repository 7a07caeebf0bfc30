/*
 * Debugs a NativeScript Android app. BeginDebuggingAsync first broadcasts an intent that turns on
 * the app's debugger, then lets the base class open the connection through OpenConnection. For the
 * WebInspector debugger, a free local port is forwarded to the app's socket on the device, a
 * node-inspector process is started with that port and a second free port, and a WebSocket is
 * opened to that second port. Other debugger types get a raw TCP connection to the app's abstract
 * socket. DisposeCurrentConnection undoes this: it kills the node process tree, removes the
 * forward and resets the shared port and process fields.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    using IDevice = Telerik.BlackDragon.Client.Mobile.MadBee.IDevice;
    using System.Diagnostics;
    using System.Management;
    using DebugOnDevice;
    using Project;

    internal class NativeScriptWebView : WebViewBase
    {
        private const string NodeInspectorFolderName = "node-inspector";
        private const string NodeExeFolderName = "node-js";
        private const string NodeExeName = "node";

        private const string NodeInspectorFrontendRelativeUrl = "node-inspector/front-end/inspector.html?page=2_1&ws=localhost:9222";

        /// <summary>
        /// The broadcast action is the package name plus "-debug", for example
        /// "com.example.app-debug".
        /// </summary>
        private const string ApplicationDebugActionFormat = "{0}-debug";

        private const string ApplicationDebugActionValueName = "enable";

        /// <summary>
        /// Set while a WebInspector connection opens. A value of 0 means no forward needs removing.
        /// </summary>
        private int localV8Port;
        private int localWebInspectorPort;
        private Process nodeProcess;

        /// <summary>
        /// Resolved once, on first use, and null when no ILogger is registered, which is why every
        /// use checks for null.
        /// </summary>
        private readonly Lazy<ILogger> logger = new Lazy<ILogger>(() =>
        {
            ILogger instance;
            if (!ServiceLocator.Current.TryGetInstance<ILogger>(out instance))
            {
                return null;
            }

            return instance;
        });

        internal NativeScriptWebView(string pageIdentifier, NativeScriptApplication application)
            : base(pageIdentifier, application)
        {
        }

        public override string FrontendStartupAddress
        {
            get
            {
                return LocationPrefix + NodeInspectorFrontendRelativeUrl;
            }
        }

        public override string LocationPrefix
        {
            get
            {
                return "http://native-script-android/";
            }
        }

        public override string ResourcesRelativePath
        {
            get
            {
                return "native-script-android";
            }
        }

        public override string AdditionalFilesRelativePath
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Title
        {
            get
            {
                return "[Experimental] NativeScript";
            }
        }

        public override ProjectFramework Framework
        {
            get
            {
                return ProjectFramework.NativeScript;
            }
        }

        private ILogger Logger
        {
            get
            {
                return this.logger.Value;
            }
        }

        private NativeScriptApplication Application
        {
            get
            {
                return (NativeScriptApplication)this.application;
            }
        }

        /// <summary>
        /// The enable broadcast is awaited before the connection opens, but its IntentResult is not
        /// examined.
        /// </summary>
        public override async Task<IConnection> BeginDebuggingAsync(DebuggerType debuggerType)
        {
            await this.EnableNativeScriptDebuggerAsync();
            return await base.BeginDebuggingAsync(debuggerType);
        }

        protected override IConnection OpenConnection(DebuggerType debuggerType)
        {
            if (debuggerType == DebuggerType.WebInspector)
            {
                return this.OpenWebInspectorConnection();
            }

            return this.OpenRemoteSocketConnection();
        }

        private IConnection OpenRemoteSocketConnection()
        {
            // The device socket is addressed by the application identifier.
            var socket = AdbHelper.Instance.OpenAbstractSocket(this.application.Device.Device, this.application.Identifier);
            return new TcpSocketConnection(socket);
        }

        private IConnection OpenWebInspectorConnection()
        {
            this.localV8Port = GetAvailableTcpPort();
            this.Application.Device.Device.CreateSocketForward(this.localV8Port, this.Application.Identifier);

            // A second free local port, used as node-inspector's web port.
            this.localWebInspectorPort = GetAvailableTcpPort();

            // Define properties and attributes for node app process startup
            var processExe = Environment.OSVersion.Platform.IsDarwin() ?
                                    NodeExeName :
                                    Path.Combine(DebugOnDevicesBootstrapper.NativeScriptAndroidFolderPath, NodeExeFolderName, NodeExeName);
            var nodeInspectorJs = Path.Combine(DebugOnDevicesBootstrapper.NativeScriptAndroidFolderPath, NodeInspectorFolderName, "bin", "inspector.js");
            // Arguments look like "<inspector.js> --debug-port=50100 --web-port=50101". Output is
            // redirected so that OnNodeExited can read it, and redirection requires
            // UseShellExecute to be false.
            var processStartInfo = new ProcessStartInfo(
                processExe,
                string.Format("{0} --debug-port={1} --web-port={2}", nodeInspectorJs, this.localV8Port, this.localWebInspectorPort))
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };

            // Start the node-inspector process
            this.nodeProcess = new Process()
            {
                StartInfo = processStartInfo,
                EnableRaisingEvents = true
            };
            // The handler is attached before Start, and EnableRaisingEvents is set, so that even
            // an immediate exit is reported.
            this.nodeProcess.Exited += this.OnNodeExited;
            this.nodeProcess.Start();

            // Create WebSocket connection to node-js process: node-inspector listens a moment after it
            // starts, so the connection is tried again (on a new socket) until it listens or has ended.
            Socket socket = null;
            // Each try uses a new socket and pauses 100 ms after a failure. Once the 100th try
            // fails, or node has exited, the exception filter no longer matches and the
            // SocketException reaches the caller, after roughly ten seconds at most.
            for (var attempt = 1; socket == null; attempt++)
            {
                var candidate = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    candidate.Connect(IPAddress.Loopback, this.localWebInspectorPort);
                    socket = candidate;
                }
                catch (SocketException) when (attempt < 100 && !this.nodeProcess.HasExited)
                {
                    candidate.Close();
                    System.Threading.Thread.Sleep(100);
                }
            }

            // The handshake requests "/ws?port=" followed by the forwarded local port, for example
            // "/ws?port=50100".
            WebViewBase.UpgradeWebSocket(socket, "/ws?port=" + this.localV8Port);
            return new WebSocketConnection(socket);
        }

        /// <summary>
        /// Exited is unhooked first so that the deliberate kill is not logged as an unexpected
        /// termination. The port is reset to 0 so that a second call skips the removal.
        /// </summary>
        protected override void DisposeCurrentConnection()
        {
            if (this.nodeProcess != null)
            {
                this.nodeProcess.Exited -= this.OnNodeExited;
                KillProcessAndChildren(this.nodeProcess.Id);
                this.nodeProcess.Close();
                this.nodeProcess = null;
            }

            if (this.localV8Port != 0)
            {
                try
                {
                    this.Application.Device.Device.RemoveForward(this.localV8Port);
                }
                catch (SocketException)
                {
                    // this port forwarding might have been already cleared when the app is restarted
                }
                catch (Exception ex)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.LogWarning("Cannot remove debug port forwarding from device. Reason: {0}", ex.Message);
                    }
                }

                this.localV8Port = 0;
            }

            base.DisposeCurrentConnection();
        }

        private void OnNodeExited(object sender, EventArgs e)
        {
            // Only a nonzero exit code is logged. Standard error is preferred, and standard output
            // is used if standard error is empty.
            if (this.nodeProcess.ExitCode != 0)
            {
                if (this.Logger != null)
                {
                    var message = this.nodeProcess.StandardError.ReadToEnd();
                    if (string.IsNullOrEmpty(message))
                    {
                        message = this.nodeProcess.StandardOutput.ReadToEnd();
                    }

                    this.Logger.LogException("node-inspector terminated unexpectedly: " + message);
                }
            }
        }

        /// <summary>
        /// Queries Win32_Process through WMI for child processes and recurses into them, so
        /// descendants are killed before their parent. GetProcessById throws ArgumentException when
        /// no process has that id, meaning it has already exited.
        /// </summary>
        private static void KillProcessAndChildren(int pid)
        {
            var searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid);
            var moc = searcher.Get();
            foreach (ManagementBaseObject mo in moc)
            {
                KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
            }

            try
            {
                var proc = Process.GetProcessById(pid);
                if (!proc.HasExited)
                {
                    proc.Kill();
                }
            }
            catch (ArgumentException)
            {
                // Process already exited.
            }
        }

        private Task<IntentResult> EnableNativeScriptDebuggerAsync()
        {
            return SetDebuggerStateAsync(this.application.Device.Device, this.ApplicationIdentifier, true);
        }

        /// <summary>
        /// Sends a broadcast with the "-debug" action and a boolean extra named "enable" that
        /// carries enableDebugger.
        /// </summary>
        private static Task<IntentResult> SetDebuggerStateAsync(IDevice device, string packageName, bool enableDebugger)
        {
            var intent = new Intent(device);
            intent.Action = string.Format(ApplicationDebugActionFormat, packageName);
            intent.ExtraBooleanValues.Add(ApplicationDebugActionValueName, enableDebugger);
            return intent.SendBroadcastAsync();
        }

        /// <summary>
        /// Binding to port 0 on loopback lets the OS choose a free port, which is read back and
        /// then released.
        /// </summary>
        private static int GetAvailableTcpPort()
        {
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            var port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return port;
        }
    }
}
