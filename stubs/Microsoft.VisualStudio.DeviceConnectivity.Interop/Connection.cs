// Stand-in for the Windows Phone SDK's CoreCon connection interop: the calls made on a connected device.
using System;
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
}
