using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    /// <summary>
    /// Provides remote isolated storage access regardless of the underlying device communication 
    /// protocol. It exposes capability to manipulate isolated storage file system.
    /// </summary>
    public interface IRemoteIsolatedStorage
    {
        /// <summary>
        /// Creates a new directory at the specific device path.
        /// </summary>
        /// <param name="devicePath">The device path of the new directory.</param>
        void CreateDirectory( string devicePath );

        /// <summary>
        /// Deletes a directory at the specific device path.
        /// </summary>
        /// <param name="devicePath">The device path of the directory to delete.</param>
        void DeleteDirectory( string devicePath );

        /// <summary>
        /// Deletes a file at the specific device path.
        /// </summary>
        /// <param name="deviceFilePath">The device path of the file to delete.</param>
        void DeleteFile( string deviceFilePath );

        /// <summary>
        /// Determines whether a directory at the specific device path exists.
        /// </summary>
        /// <param name="devicePath">The device path of the directory to check for existence.</param>
        /// <returns>A value indicating whether a directory at the specific device path exists.</returns>
        bool DirectoryExists( string devicePath );

        /// <summary>
        /// Determines whether a file at the specific device path exists.
        /// </summary>
        /// <param name="deviceFilePath">The device path of the file to check for existence.</param>
        /// <returns>A value indicating whether a file at the specific device path exists.</returns>
        bool FileExists( string deviceFilePath );

        /// <summary>
        /// Receives a file from the device and saves it to the local machine.
        /// </summary>
        /// <param name="sourceDeviceFilePath">The device path of the file.</param>
        /// <param name="targetDesktopFilePath">The target path to save to locally.</param>
        void ReceiveFile( string sourceDeviceFilePath, string targetDesktopFilePath );

        /// <summary>
        /// Saves a file on the device. If it exists, overwrites it.
        /// </summary>
        /// <param name="fileContent">The file stream containing the file content.</param>
        /// <param name="devicePath">The destination file path.</param>
        void SaveFile( string devicePath, System.IO.Stream fileContent );

        /// <summary>
        /// Sends a file from the machine to the device.
        /// </summary>
        /// <param name="sourceDesktopFilePath">The source file path.</param>
        /// <param name="deviceFilePath">The destination file path.</param>
        void SendFile( string sourceDesktopFilePath, string deviceFilePath );

        /// <summary>
        /// Copies a file on the device from one location to another.
        /// </summary>
        ///<param name="sourceDevicePath">The Full file path to the source file.</param>
        ///<param name="destinationDevicePath">The Full file path to the destination directory.</param>
        void CopyFile(string sourceDevicePath, string destinationDevicePath);

        /// <summary>
        /// Gets a list of the current directory contents.
        /// </summary>
        /// <param name="directoryRelativePath">The relative (to the root folder) path of the file.</param>
        /// <returns>A list of the current folder elements.</returns>
        IEnumerable<IRemoteFileSystemInfo> GetDirectoryListing( string directoryRelativePath );
    }
}
