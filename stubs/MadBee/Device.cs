// Stand-in for MadBee's IDevice/Device: one device known to the adb server, reached through shell commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public interface IDevice
    {
        string SerialNumber { get; }

        bool IsEmulator { get; }

        Dictionary<string, string> Properties { get; }

        SyncService SyncService { get; }

        FileSystem FileSystem { get; }

        PackageManager PackageManager { get; }

        void ExecuteShellCommand(string command, IShellOutputReceiver receiver);

        void InstallPackage(string packageFilePath, bool reinstall);

        void UninstallPackage(string packageName);

        void CreateSocketForward(int localPort, string remoteSocketName);

        void RemoveForward(int localPort);
    }

    public class Device : IDevice
    {
        private const string TemporaryFolder = "/data/local/tmp/";
        private static readonly Regex propertyLine = new Regex(@"^\[([^\]]+)\]:\s*\[(.*)\]$");
        private Dictionary<string, string> properties;

        public Device(string serialNumber)
        {
            this.SerialNumber = serialNumber;
            this.FileSystem = new FileSystem(this);
            this.PackageManager = new PackageManager(this);
        }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// adb names the emulators it runs "emulator-PORT".
        /// </summary>
        public bool IsEmulator
        {
            get { return this.SerialNumber.StartsWith("emulator-", StringComparison.Ordinal); }
        }

        /// <summary>
        /// The system properties, read once with getprop ("[name]: [value]" lines).
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get
            {
                if (this.properties == null)
                {
                    var result = new Dictionary<string, string>();
                    foreach (var line in this.ShellLines("getprop"))
                    {
                        var match = propertyLine.Match(line.Trim());
                        if (match.Success)
                        {
                            result[match.Groups[1].Value] = match.Groups[2].Value;
                        }
                    }

                    this.properties = result;
                }

                return this.properties;
            }
        }

        public SyncService SyncService
        {
            get { return new SyncService(this); }
        }

        public FileSystem FileSystem { get; private set; }

        public PackageManager PackageManager { get; private set; }

        public void ExecuteShellCommand(string command, IShellOutputReceiver receiver)
        {
            AdbHelper.Instance.ExecuteRemoteCommand(AndroidDebugBridge.SocketAddress, command, this, receiver, () => false);
        }

        /// <summary>
        /// Pushes the package to the device's temporary folder, installs it with pm and removes
        /// the copy; pm's "Failure [...]" line becomes the exception message.
        /// </summary>
        public void InstallPackage(string packageFilePath, bool reinstall)
        {
            var remotePath = TemporaryFolder + Path.GetFileName(packageFilePath);
            using (var stream = File.OpenRead(packageFilePath))
            {
                var result = this.SyncService.PushStream(stream, remotePath, new NullSyncProgressMonitor());
                if (result.Code != 0)
                {
                    throw new IOException(result.Message);
                }
            }

            try
            {
                CheckPackageManagerOutput(this.ShellLines(string.Format("pm install {0}\"{1}\"", reinstall ? "-r " : string.Empty, remotePath)));
            }
            finally
            {
                this.ShellLines(string.Format("rm \"{0}\"", remotePath));
            }
        }

        public void UninstallPackage(string packageName)
        {
            CheckPackageManagerOutput(this.ShellLines("pm uninstall " + packageName));
        }

        /// <summary>
        /// Makes the local TCP port lead to the device's abstract Unix socket.
        /// </summary>
        public void CreateSocketForward(int localPort, string remoteSocketName)
        {
            this.HostRequest(string.Format("forward:tcp:{0};localabstract:{1}", localPort, remoteSocketName));
        }

        public void RemoveForward(int localPort)
        {
            this.HostRequest(string.Format("killforward:tcp:{0}", localPort));
        }

        public override string ToString()
        {
            return this.SerialNumber;
        }

        internal IEnumerable<string> ShellLines(string command)
        {
            var receiver = new LinesReceiver();
            this.ExecuteShellCommand(command, receiver);
            return receiver.Lines;
        }

        private static void CheckPackageManagerOutput(IEnumerable<string> lines)
        {
            var failure = lines.FirstOrDefault(line => line.StartsWith("Failure", StringComparison.Ordinal) || line.StartsWith("Error", StringComparison.Ordinal));
            if (failure != null)
            {
                throw new InvalidOperationException(failure);
            }
        }

        private void HostRequest(string request)
        {
            using (var socket = AdbHelper.Instance.OpenAdbConnection())
            {
                AdbHelper.Instance.Request(socket, string.Format("host-serial:{0}:{1}", this.SerialNumber, request));
            }
        }

        private class LinesReceiver : MultiLineReceiver
        {
            public readonly List<string> Lines = new List<string>();

            protected override void ProcessNewLines(string[] lines)
            {
                this.Lines.AddRange(lines);
            }
        }
    }
}
