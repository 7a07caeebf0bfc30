// Stand-in for MadBee's AndroidDebugBridge: starts the adb server and follows its device list (host:track-devices).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(IDevice device)
        {
            this.Device = device;
        }

        public IDevice Device { get; private set; }
    }

    public class AndroidDebugBridge
    {
        private const int DefaultAdbPort = 5037;

        private readonly string adbPath;
        private readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
        private readonly object monitorLock = new object();
        private EventHandler<DeviceEventArgs> deviceConnected;
        private Thread monitorThread;
        private Socket monitorSocket;
        private volatile bool stopped;

        private AndroidDebugBridge(string adbPath)
        {
            this.adbPath = adbPath;
        }

        /// <summary>
        /// The adb server on this machine; the port is the one adb itself reads from
        /// ANDROID_ADB_SERVER_PORT, 5037 by default.
        /// </summary>
        public static IPEndPoint SocketAddress
        {
            get
            {
                int port;
                var setting = Environment.GetEnvironmentVariable("ANDROID_ADB_SERVER_PORT");
                return new IPEndPoint(IPAddress.Loopback, int.TryParse(setting, out port) ? port : DefaultAdbPort);
            }
        }

        /// <summary>
        /// Device following starts with the first DeviceConnected handler, so no device found
        /// before the caller subscribed is lost.
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceConnected
        {
            add
            {
                lock (this.monitorLock)
                {
                    this.deviceConnected += value;
                    if (this.monitorThread == null && !this.stopped)
                    {
                        this.monitorThread = new Thread(this.MonitorDevices) { IsBackground = true, Name = "adb device monitor" };
                        this.monitorThread.Start();
                    }
                }
            }

            remove
            {
                lock (this.monitorLock)
                {
                    this.deviceConnected -= value;
                }
            }
        }

        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        /// <summary>
        /// Starts the adb server with the given program (restarting a running one when asked).
        /// Where the program is not there, the adb of the Android SDK's platform-tools on PATH is
        /// used; with neither, a server already running on this machine.
        /// </summary>
        public static AndroidDebugBridge CreateBridge(string adbPath, bool restart)
        {
            if (!File.Exists(adbPath))
            {
                adbPath = FindOnPath(Path.GetFileName(adbPath)) ?? adbPath;
            }

            if (File.Exists(adbPath))
            {
                if (restart)
                {
                    RunAdb(adbPath, "kill-server");
                }

                RunAdb(adbPath, "start-server");
            }

            return new AndroidDebugBridge(adbPath);
        }

        public void Stop(bool killAdbServer)
        {
            this.stopped = true;
            var socket = this.monitorSocket;
            if (socket != null)
            {
                socket.Close();
            }

            if (killAdbServer)
            {
                try
                {
                    using (var connection = AdbHelper.Instance.OpenAdbConnection())
                    {
                        AdbHelper.Instance.Write(connection, AdbHelper.Instance.FormAdbRequest("host:kill"));
                    }
                }
                catch (SocketException)
                {
                    // No server is running, so there is nothing to kill.
                }
            }
        }

        private static string FindOnPath(string fileName)
        {
            foreach (var folder in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
            {
                foreach (var name in new[] { fileName, Path.GetFileNameWithoutExtension(fileName) })
                {
                    var candidate = Path.Combine(folder.Trim('"'), name);
                    if (folder.Length > 0 && File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }

            return null;
        }

        private static void RunAdb(string adbPath, string arguments)
        {
            var startInfo = new ProcessStartInfo(adbPath, arguments) { UseShellExecute = false, CreateNoWindow = true };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Keeps one track-devices connection open; each message is the whole list of
        /// "serial\tstate" lines. When the server goes away, every device is lost and the
        /// connection is tried again each second; a server that cannot be reached is reported
        /// once until it is reached again.
        /// </summary>
        private void MonitorDevices()
        {
            bool unreachableReported = false;
            while (!this.stopped)
            {
                try
                {
                    using (var socket = AdbHelper.Instance.OpenAdbConnection())
                    {
                        this.monitorSocket = socket;
                        unreachableReported = false;
                        AdbHelper.Instance.Request(socket, "host:track-devices");
                        string list;
                        while (!this.stopped && (list = AdbHelper.ReadHexLengthString(socket)) != null)
                        {
                            this.UpdateDevices(list);
                        }
                    }
                }
                catch (SocketException e) when (this.monitorSocket == null && !this.stopped)
                {
                    if (!unreachableReported)
                    {
                        unreachableReported = true;
                        Log.e("AndroidDebugBridge", string.Format("No adb server answers at {0} and no adb program was found at {1} or on PATH: no Android device is found until one runs ({2}).", SocketAddress, this.adbPath, e.Message));
                    }
                }
                catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException)
                {
                    Log.w("AndroidDebugBridge", e);
                }
                finally
                {
                    this.monitorSocket = null;
                }

                this.UpdateDevices(string.Empty);
                if (!this.stopped)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Only devices in the "device" state are usable; one that goes offline or unauthorized
        /// counts as lost.
        /// </summary>
        private void UpdateDevices(string list)
        {
            var online = new HashSet<string>();
            foreach (var line in list.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Trim().Split('\t');
                if (parts.Length == 2 && parts[1] == "device")
                {
                    online.Add(parts[0]);
                }
            }

            foreach (var serial in new List<string>(this.devices.Keys))
            {
                if (!online.Contains(serial))
                {
                    var device = this.devices[serial];
                    this.devices.Remove(serial);
                    this.DeviceDisconnected?.Invoke(this, new DeviceEventArgs(device));
                }
            }

            foreach (var serial in online)
            {
                if (!this.devices.ContainsKey(serial))
                {
                    var device = new Device(serial);
                    this.devices.Add(serial, device);
                    this.deviceConnected?.Invoke(this, new DeviceEventArgs(device));
                }
            }
        }
    }
}
