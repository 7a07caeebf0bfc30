/*
 * Performs file operations inside one application's isolated storage on a connected device, with
 * paths given relative to that application's storage root. Each relative path is joined onto a
 * root built from the product ID, with the root chosen by the SDK version that
 * WP8ConnectionProvider loaded. Calls go to the connection manager server, and any COMException is
 * rethrown as SmartDeviceException. Saving and copying stage data in a desktop temporary file that
 * is deleted afterwards. Directory listings recurse into subdirectories.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Telerik.BlackDragon.Common;
	using Telerik.BlackDragon.Common.Helpers;
    using Telerik.BlackDragon.Common.ServiceLocation;
    using Microsoft.VisualStudio.DeviceConnectivity.Interop;

    /// <summary>
    /// Provides several methods for directly manipulating files and folders on the isolated storage on the device.
    /// </summary>
    /// <seealso cref="IRemoteIsolatedStorage" />
    internal class RemoteIsolatedStorage : IRemoteIsolatedStorage
    {
        /// <summary>
        /// The {0} slot takes the product ID in braces. The %...% tokens stay in the path
        /// unexpanded on the desktop side.
        /// </summary>
        private const string WP8IsolatedStorePath = "%FOLDERID_APPID_ISOROOT%\\{0}";
        private const string WP81IsolatedStorePath = "%FOLDERID_APPID_ISOROOT%\\{0}\\%LOCL%";

        /// <summary>
        /// The file system helper is resolved from the service locator on first use, not when the
        /// object is constructed.
        /// </summary>
        private readonly Lazy<IFileSystemHelper> fileSystemHelperLazy = new Lazy<IFileSystemHelper>(
            () => ServiceLocator.Current.GetService<IFileSystemHelper>());

        private readonly ConManServer conManServer;

        private readonly Guid productId;

        private readonly string applicationLiveSyncFolderPath;

        public RemoteIsolatedStorage(Guid productId, ConManServer conManServer)
        {
            Argument.MustNotBeNull(conManServer, "conManServer");
            this.productId = productId;
            this.conManServer = conManServer;

            // An SDK newer than 8.0 adds the extra %LOCL% segment under the product folder.
            string isolatedStorePath = WP8ConnectionProvider.LoadedSdkVersion > WPConstants.WPVersion8
                                           ? WP81IsolatedStorePath
                                           : WP8IsolatedStorePath;

            this.applicationLiveSyncFolderPath = string.Format(isolatedStorePath, this.ProductIdString);
        }

        /// <inheritdoc />
        public void CreateDirectory(string devicePath)
        {
            ExecuteComAction(() => ((ICcConnection)this.conManServer).MakeDirectory(this.ToAbsolutePath(devicePath)));
        }

        /// <inheritdoc />
        public void DeleteDirectory(string devicePath)
        {
            ExecuteComAction(
                () => ((ICcConnection)this.conManServer).DeleteDirectory(this.ToAbsolutePath(devicePath), true));
        }

        /// <inheritdoc />
        public void DeleteFile(string deviceFilePath)
        {
            ExecuteComAction(
                () => ((ICcConnection)this.conManServer).RemoveFile(this.ToAbsolutePath(deviceFilePath)));
        }

        /// <inheritdoc />
        public bool DirectoryExists(string devicePath)
        {
            IRemoteFileSystemInfo remoteDirectory;
            // A missing path gives false instead of throwing. Failures other than "not found"
            // still propagate.
            return this.TryGetFileInfo(devicePath, out remoteDirectory) && remoteDirectory.IsDirectory();
        }

        /// <inheritdoc />
        public bool FileExists(string deviceFilePath)
        {
            IRemoteFileSystemInfo remoteFile;
            return this.TryGetFileInfo(deviceFilePath, out remoteFile) && !remoteFile.IsDirectory();
        }

        /// <inheritdoc />
        public void ReceiveFile(string sourceDeviceFilePath, string targetDesktopFilePath)
        {
            Argument.MustNotBeNull(targetDesktopFilePath, "targetDesktopFilePath");

            // The destination desktop file is overwritten if it already exists.
            string isolatedStorageFilePath = this.ToAbsolutePath(sourceDeviceFilePath);
            ExecuteComAction(
                () =>
                    ((ICcConnection)this.conManServer).ReceiveFile(
                        isolatedStorageFilePath,
                        targetDesktopFilePath,
                        (uint)tagFileTransferOptions.CC_FILE_TRANSFER_OVERWRITE));
        }

        /// <inheritdoc />
        public void SaveFile(string devicePath, Stream fileContent)
        {
            // The stream is written to a temporary desktop file and sent from there. The finally
            // block removes that file even when the send fails.
            string tempDesktopFilePath = GetTempFilePathWithoutCreate();
            try
            {
                this.FileSystemHelper.Save(tempDesktopFilePath, fileContent);
                this.SendFile(tempDesktopFilePath, devicePath);
            }
            finally
            {
                this.FileSystemHelper.Delete(tempDesktopFilePath);
            }
        }

        /// <inheritdoc />
        public void SendFile(string sourceDesktopFilePath, string deviceFilePath)
        {
            Argument.MustNotBeNull(sourceDesktopFilePath, "sourceDesktopFilePath");

            string isolatedStorageFilePath = this.ToAbsolutePath(deviceFilePath);
            ExecuteComAction(
                () =>
                    ((ICcConnection)this.conManServer).SendFile(
                        sourceDesktopFilePath,
                        isolatedStorageFilePath,
                        (uint)tagFileTransferOptions.CC_FILE_TRANSFER_OVERWRITE,
                        (tagFileCustomAction)(uint)tagFileTransferOptions.CC_FILE_TRANSFER_OVERWRITE));
        }

        /// <inheritdoc />
        public void CopyFile(string sourceDevicePath, string destinationDevicePath)
        {
            // The copy goes through the desktop: device to temporary file, then back to the device
            // at the new path. Both files on the device are left in place.
            string tempDesktopFilePath = GetTempFilePathWithoutCreate();
            try
            {
                this.ReceiveFile(sourceDevicePath, tempDesktopFilePath);
                this.SendFile(tempDesktopFilePath, destinationDevicePath);
            }
            finally
            {
                this.FileSystemHelper.Delete(tempDesktopFilePath);
            }
        }

        /// <inheritdoc />
        public IEnumerable<IRemoteFileSystemInfo> GetDirectoryListing(string directoryRelativePath)
        {
            // Recursive listing. For directoryRelativePath "www" with an entry "css", the entry
            // becomes "www\css", its info is fetched, and, as a directory, its own listing is
            // added to its Children. A result that is not a string array counts as an empty
            // directory. Because Select is lazy, each entry's info and sub-listing are fetched as
            // the returned sequence is enumerated.
            return ExecuteComAction(() =>
            {
                IEnumerable<string> directoryFiles =
                    this.Connection.GetDirectoryListing(this.ToAbsolutePath(directoryRelativePath)) as string[]
                    ?? Enumerable.Empty<string>();

                return directoryFiles.Select(
                path =>
                {
                    string newPath = System.IO.Path.Combine(directoryRelativePath, path);
                    var remoteFile = this.GetFileInfo(newPath);
                    if (remoteFile.IsDirectory())
                    {
                        var files = this.GetDirectoryListing(newPath);

                        remoteFile.Children.AddRange(files);
                    }

                    return remoteFile;
                });
            });
        }

        /// <summary>
        /// Only the path is built and no file is created. The GUID name keeps concurrent operations
        /// from sharing a temp file.
        /// </summary>
        private static string GetTempFilePathWithoutCreate()
        {
            var deviceTempFolder = Path.GetTempPath();
            var tempFileName = Guid.NewGuid().ToString();

            return Path.Combine(deviceTempFolder, tempFileName);
        }

        /// <summary>
        /// Only COMException is converted. Every other exception, including the argument checks
        /// inside the lambdas, passes through unchanged.
        /// </summary>
        private static void ExecuteComAction(Action action)
        {
            try
            {
#pragma warning disable RCS1163 // Unused parameter.
                action.Invoke();
#pragma warning restore RCS1163 // Unused parameter.
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Wrap the exception in a SmartDevice-level exception.
                throw new SmartDeviceException(e);
            }
        }

        private static T ExecuteComAction<T>(System.Func<T> action)
        {
            try
            {
                var result = action.Invoke();

                return result;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Wrap the exception in a SmartDevice-level exception.
                throw new SmartDeviceException(e);
            }
        }

        /// <summary>
        /// DirectoryNotFoundException and FileNotFoundException are not COMExceptions, so
        /// ExecuteComAction lets them through unwrapped, and they are caught here as "does not
        /// exist".
        /// </summary>
        private bool TryGetFileInfo(string relativePath, out IRemoteFileSystemInfo remoteFileInfo)
        {
            remoteFileInfo = null;
            try
            {
                remoteFileInfo = this.GetFileInfo(relativePath);
                return true;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
            }
            catch (System.IO.FileNotFoundException)
            {
            }

            return false;
        }

        /// <summary>
        /// The returned info keeps the relative path rather than the absolute one, so Path values
        /// in listings stay relative to the application's storage root.
        /// </summary>
        private IRemoteFileSystemInfo GetFileInfo(string relativePath)
        {
            string absolutePath = this.ToAbsolutePath(relativePath);
            return ExecuteComAction(() =>
            {
                tagFileInfo fileInfo = new tagFileInfo();
#pragma warning disable RCS1163 // Unused parameter.
                ((ICcConnection)this.conManServer).GetFileInfo(absolutePath, out fileInfo);
#pragma warning restore RCS1163 // Unused parameter.

                return RemoteFileSystemInfo.Create(relativePath, fileInfo);
            });
        }

        /// <summary>
        /// The "B" format puts the GUID in braces, as in {00000000-0000-0000-0000-000000000000}.
        /// </summary>
        private string ProductIdString
        {
            get { return this.productId.ToString("B"); }
        }

        /// <summary>
        /// The directory listing call needs the ICcConnection4 interface of the same server object.
        /// </summary>
        private ICcConnection4 Connection
        {
            get { return (ICcConnection4)this.conManServer; }
        }

        private IFileSystemHelper FileSystemHelper
        {
            get { return this.fileSystemHelperLazy.Value; }
        }

        /// <summary>
        /// Path.Combine returns a rooted argument as is instead of joining it to the storage root.
        /// </summary>
        private string ToAbsolutePath(string relativePath)
        {
            Argument.MustNotBeNull(relativePath, "relativePath");
            return Path.Combine(this.applicationLiveSyncFolderPath, relativePath);
        }
    }
}
