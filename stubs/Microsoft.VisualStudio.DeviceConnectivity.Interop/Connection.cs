// Stand-in for the Windows Phone SDK's CoreCon connection interop and the device behind it: the calls made on a
// connected device, done on the device's folder in the store (Datastore.cs). "apps\<product id>" holds an installed
// app (its package, app.properties, and "running" while launched); "files" holds the device's file system, a device
// path's %TOKENS% kept as folder names. Services on the device are reached at this machine's loopback address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using COMException = System.Runtime.InteropServices.COMException;
using System.Runtime.InteropServices.ComTypes;

namespace Microsoft.VisualStudio.DeviceConnectivity.Interop
{
    public struct tagPlatformInfo
    {
        public uint m_OSMajor;
        public uint m_OSMinor;
    }

    public struct tagFileInfo
    {
        public FILETIME m_CreationTime;
        public FILETIME m_LastAccessTime;
        public FILETIME m_LastWriteTime;
        public uint m_FileSize;
        public uint m_FileAttributes;
    }

    public enum tagFileTransferOptions : uint
    {
        CC_FILE_TRANSFER_OVERWRITE = 1,
    }

    public enum tagFileCustomAction : uint
    {
        CC_FILE_CUSTOM_ACTION_NONE = 0,
    }

    public interface ICcConnection
    {
        void ConnectDevice();

        bool IsConnected();

        void GetSystemInfo(out tagPlatformInfo platformInfo);

        void MakeDirectory(string path);

        void DeleteDirectory(string path, bool recursive);

        void RemoveFile(string path);

        void ReceiveFile(string devicePath, string desktopPath, uint options);

        void SendFile(string desktopPath, string devicePath, uint options, tagFileCustomAction customAction);

        void GetFileInfo(string path, out tagFileInfo fileInfo);
    }

    public interface ICcConnection3
    {
        void GetInstalledApplicationIDs(out Array productIds, out Array instanceIds);

        bool IsApplicationInstalled(string productId);

        void InstallApplication(string productId, string instanceId, string applicationGenre, string iconPath, string xapPackage);

        void UpdateApplication(string productId, string instanceId, string applicationGenre, string iconPath, string xapPackage);

        void UninstallApplication(string productId);

        void LaunchApplication(string productId);

        void LaunchApplicationWithService(string productId, string serviceInfo);

        void TerminateRunningApplicationInstances(string productId);

        uint UpdateInstalledFiles(string productId, ref Array files, ref Array paths);

        void UpdateInstalledFilesInfo(string productId, ref Array files, ref Array paths);
    }

    public interface ICcConnection4
    {
        void GetEndPoints(int servicePort, out string sourceIp, out string destinationIp, out int destinationPort);

        uint GetApplicationType(string productId);

        Array GetDirectoryListing(string path);
    }

    public interface ConManServer : ICcConnection, ICcConnection3, ICcConnection4
    {
    }

    internal class Connection : ConManServer
    {
        private const uint DebugConfigurationType = 3;
        private readonly Device device;
        private bool connected;

        public Connection(Device device)
        {
            this.device = device;
        }

        public void ConnectDevice()
        {
            if (!this.device.IsAttached)
            {
                throw new COMException("No Windows Phone device is connected.", Errors.NoConnectedDevices);
            }

            this.connected = true;
        }

        public bool IsConnected()
        {
            return this.connected && this.device.IsAttached;
        }

        public void GetSystemInfo(out tagPlatformInfo platformInfo)
        {
            this.CheckConnected();
            Version version;
            string text;
            if (!this.device.Properties.TryGetValue("OSVersion", out text) || !Version.TryParse(text, out version))
            {
                // A device with no OSVersion property, or one that does not parse, reports 8.0
                // here, where the SDK reports the version read from the device itself.
                version = new Version(8, 0);
            }

            platformInfo = new tagPlatformInfo { m_OSMajor = (uint)version.Major, m_OSMinor = (uint)version.Minor };
        }

        public void MakeDirectory(string path)
        {
            Directory.CreateDirectory(this.Local(path));
        }

        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(this.Local(path), recursive);
        }

        public void RemoveFile(string path)
        {
            File.Delete(this.Local(path));
        }

        public void ReceiveFile(string devicePath, string desktopPath, uint options)
        {
            File.Copy(this.Local(devicePath), desktopPath, overwrite: true);
        }

        public void SendFile(string desktopPath, string devicePath, uint options, tagFileCustomAction customAction)
        {
            var target = this.Local(devicePath);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(desktopPath, target, overwrite: true);
        }

        public void GetFileInfo(string path, out tagFileInfo fileInfo)
        {
            var local = this.Local(path);
            FileSystemInfo info = Directory.Exists(local) ? new DirectoryInfo(local) : new FileInfo(local);
            if (!info.Exists)
            {
                throw new FileNotFoundException("No such file on the device.", path);
            }

            fileInfo = new tagFileInfo
            {
                m_CreationTime = FileTime(info.CreationTime),
                m_LastAccessTime = FileTime(info.LastAccessTime),
                m_LastWriteTime = FileTime(info.LastWriteTime),
                m_FileSize = info is FileInfo ? (uint)((FileInfo)info).Length : 0,
                m_FileAttributes = (uint)info.Attributes,
            };
        }

        public Array GetDirectoryListing(string path)
        {
            return Directory.GetFileSystemEntries(this.Local(path)).Select(Path.GetFileName).ToArray();
        }

        public void GetInstalledApplicationIDs(out Array productIds, out Array instanceIds)
        {
            this.CheckConnected();
            var apps = Directory.Exists(this.AppsFolder) ? Directory.GetDirectories(this.AppsFolder) : new string[0];
            productIds = apps.Select(Path.GetFileName).ToArray();
            instanceIds = apps.Select(app => ReadProperties(app)["InstanceId"]).ToArray();
        }

        public bool IsApplicationInstalled(string productId)
        {
            this.CheckConnected();
            return Directory.Exists(this.AppFolder(productId));
        }

        public void InstallApplication(string productId, string instanceId, string applicationGenre, string iconPath, string xapPackage)
        {
            this.CheckConnected();
            var app = this.AppFolder(productId);
            Directory.CreateDirectory(app);
            File.Copy(xapPackage, Path.Combine(app, "package.xap"), overwrite: true);
            File.WriteAllLines(Path.Combine(app, "app.properties"), new[] { "InstanceId=" + instanceId, "Genre=" + applicationGenre, "Type=" + DebugConfigurationType });
        }

        public void UpdateApplication(string productId, string instanceId, string applicationGenre, string iconPath, string xapPackage)
        {
            this.InstalledApp(productId);
            this.InstallApplication(productId, instanceId, applicationGenre, iconPath, xapPackage);
        }

        public void UninstallApplication(string productId)
        {
            Directory.Delete(this.InstalledApp(productId), recursive: true);
            var isolatedStorage = this.Local("%FOLDERID_APPID_ISOROOT%\\" + productId);
            if (Directory.Exists(isolatedStorage))
            {
                Directory.Delete(isolatedStorage, recursive: true);
            }
        }

        public void LaunchApplication(string productId)
        {
            this.LaunchApplicationWithService(productId, string.Empty);
        }

        public void LaunchApplicationWithService(string productId, string serviceInfo)
        {
            File.WriteAllText(Path.Combine(this.InstalledApp(productId), "running"), serviceInfo ?? string.Empty);
        }

        public void TerminateRunningApplicationInstances(string productId)
        {
            File.Delete(Path.Combine(this.InstalledApp(productId), "running"));
        }

        /// <summary>
        /// Copies the files into the app's install folder (each under its given relative path, or
        /// its own name): 1 when files were installed, 0 when there were none.
        /// </summary>
        public uint UpdateInstalledFiles(string productId, ref Array files, ref Array paths)
        {
            var install = Path.Combine(this.InstalledApp(productId), "install");
            var sources = files.Cast<string>().ToArray();
            var targets = paths == null ? new string[sources.Length] : paths.Cast<string>().ToArray();
            for (int i = 0; i < sources.Length; i++)
            {
                var relative = string.IsNullOrEmpty(targets.ElementAtOrDefault(i)) ? Path.GetFileName(sources[i]) : targets[i];
                var target = Path.Combine(install, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(sources[i], target, overwrite: true);
            }

            return sources.Length > 0 ? 1u : 0u;
        }

        /// <summary>
        /// The stand-in keeps no record of installed files to optimize later deployments.
        /// </summary>
        public void UpdateInstalledFilesInfo(string productId, ref Array files, ref Array paths)
        {
            this.InstalledApp(productId);
        }

        public void GetEndPoints(int servicePort, out string sourceIp, out string destinationIp, out int destinationPort)
        {
            this.CheckConnected();
            // Both ends are the loopback address and the port comes back unchanged, where the SDK
            // gives the desktop and device addresses of the connection and the port the service is
            // reached on.
            sourceIp = IPAddress.Loopback.ToString();
            destinationIp = IPAddress.Loopback.ToString();
            destinationPort = servicePort;
        }

        public uint GetApplicationType(string productId)
        {
            return uint.Parse(ReadProperties(this.InstalledApp(productId))["Type"]);
        }

        private string AppsFolder
        {
            get { return Path.Combine(this.device.Folder, "apps"); }
        }

        private string AppFolder(string productId)
        {
            return Path.Combine(this.AppsFolder, productId);
        }

        private string InstalledApp(string productId)
        {
            if (!this.IsApplicationInstalled(productId))
            {
                throw new COMException("The application " + productId + " is not installed on the device.", Errors.NotFound);
            }

            return this.AppFolder(productId);
        }

        private void CheckConnected()
        {
            if (!this.IsConnected())
            {
                throw new COMException("The device is not connected.", Errors.NotReady);
            }
        }

        /// <summary>
        /// A device path such as "%FOLDERID_APPID_ISOROOT%\{id}\www\index.html" as a path in the
        /// device's "files" folder.
        /// </summary>
        private string Local(string devicePath)
        {
            this.CheckConnected();
            var segments = devicePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Select(segment => segment.Trim('%'));
            return Path.Combine(new[] { this.device.Folder, "files" }.Concat(segments).ToArray());
        }

        private static IDictionary<string, string> ReadProperties(string folder)
        {
            return File.ReadAllLines(Path.Combine(folder, "app.properties"))
                .Select(line => line.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => pair[1]);
        }

        private static FILETIME FileTime(DateTime time)
        {
            long value = time.ToFileTime();
            return new FILETIME { dwHighDateTime = (int)(value >> 32), dwLowDateTime = (int)(value & 0xFFFFFFFF) };
        }
    }
}
