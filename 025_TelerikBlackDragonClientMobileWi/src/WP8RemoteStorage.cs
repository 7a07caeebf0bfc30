/*
 * Mirrors project file changes onto a Windows Phone device's isolated storage for live sync. Every
 * item is placed under the LiveSync folder at its path relative to the project root. It overrides
 * the save, delete, create-directory, copy and rename hooks of RemoteStorageBase, and each hook
 * runs its remote storage calls on a thread-pool task. When a batch completes, a marker file is
 * sent into the LiveSync folder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Path = System.IO.Path;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    internal class WP8RemoteStorage : RemoteStorageBase
    {
        /// <summary>
        /// Root of every device path built by GetDeviceRelativePath.
        /// </summary>
        public const string LiveSyncFolder = "LiveSync";
        
        /// <summary>
        /// On Windows this gives LiveSync\.livesync.refresh; RefreshAsync sends it after each
        /// batch.
        /// </summary>
        private static readonly string liveSyncNotificationFile = Path.Combine(LiveSyncFolder, ".livesync.refresh");
        private readonly IRemoteIsolatedStorage remoteIsolatedStorage;

        internal WP8RemoteStorage(ILiveSyncContext liveSyncContext, string targetConfiguration, IRemoteIsolatedStorage remoteIsolatedStorage)
            : base(liveSyncContext, targetConfiguration, DevicePlatform.WP8)
        {
            this.remoteIsolatedStorage = remoteIsolatedStorage;
        }
                
        /// <summary>
        /// The projectDeployed flag is ignored; the marker is sent after every batch.
        /// </summary>
        protected override Task CompleteBatchAsync(bool projectDeployed)
        {
            return this.RefreshAsync();
        }

        protected override Task SaveCoreAsync(FileSystemReference reference, IFileContents contents)
        {
            return Task.Run(() =>
            {
                var devicePath = this.GetDeviceRelativePath(reference);

                // Missing parent folders on the device are created before the file is saved into
                // them.
                this.EnsureDirectoryExists(Path.GetDirectoryName(devicePath));

                this.remoteIsolatedStorage.SaveFile(devicePath, contents.OpenRead());
            });
        }

        protected override Task DeleteCoreAsync(FileSystemReference reference)
        {
            return Task.Run(() =>
            {
                var devicePath = this.GetDeviceRelativePath(reference);

                if (reference.IsDirectory)
                {
                    this.remoteIsolatedStorage.DeleteDirectory(devicePath);
                }
                else
                {
                    this.remoteIsolatedStorage.DeleteFile(devicePath);
                }
            });
        }

        protected override Task CreateDirectoryCoreAsync(FileSystemReference reference)
        {
            return Task.Run(() =>
            {
                var devicePath = this.GetDeviceRelativePath(reference);
                this.CreateDirectory(devicePath);
            });
        }

        /// <summary>
        /// A rename is a copy followed by a delete: the old item is removed only after the copy
        /// finishes, and if the copy throws, the delete does not run.
        /// </summary>
        protected override async Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference)
        {
            await this.CopyCoreAsync(oldReference, newReference);
            await this.DeleteCoreAsync(oldReference);
        }

        protected override Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination)
        {
            return Task.Run(() =>
            {
                if (source.IsDirectory)
                {
                    this.CopyDirectory(source, destination);
                }
                else
                {
                    this.CopyFile(source, destination);
                }
            });
        }

        private Task RefreshAsync()
        {
            return Task.Run(() =>
            {
                // The marker's content comes from a newly created empty temporary file.
                var temporaryFile = Path.GetTempFileName();
                this.remoteIsolatedStorage.SendFile(temporaryFile, liveSyncNotificationFile);                
            });
        }

        /// <summary>
        /// The recursion climbs to the nearest existing ancestor and then creates folders top-down
        /// on the way back. For example, for LiveSync\a\b with only LiveSync present, a is created
        /// before b.
        /// </summary>
        private void EnsureDirectoryExists(string directory)
        {
            if (!this.remoteIsolatedStorage.DirectoryExists(directory))
            {
                this.EnsureDirectoryExists(Path.GetDirectoryName(directory));
                this.remoteIsolatedStorage.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// The destination folder is created before its contents are copied into it.
        /// </summary>
        private void CopyDirectory(FileSystemReference source, FileSystemReference destination)
        {
            var sourceFolderPath = this.GetDeviceRelativePath(source);
            var destinationFolderPath = this.GetDeviceRelativePath(destination);
            this.CreateDirectory(destinationFolderPath);
            var directoryItems = this.remoteIsolatedStorage.GetDirectoryListing(sourceFolderPath);
            this.CopyDirectoryItemsRecursive(directoryItems, sourceFolderPath, destinationFolderPath);
        }

        /// <summary>
        /// source and destination stay the two root folders through every level of recursion,
        /// because each item's full path is re-based from one root to the other.
        /// </summary>
        private void CopyDirectoryItemsRecursive(IEnumerable<IRemoteFileSystemInfo> directoryItems, string source, string destination)
        {
            foreach (var item in directoryItems)
            {
                // For example, item LiveSync\old\x\y.js with source LiveSync\old and destination
                // LiveSync\new becomes LiveSync\new\x\y.js.
                var newItemPath = RenamePathBase(item.Path, source, destination);
                if (item.IsDirectory())
                {
                    this.CreateDirectory(newItemPath);
                    this.CopyDirectoryItemsRecursive(item.Children, source, destination);
                }
                else
                {
                    this.remoteIsolatedStorage.CopyFile(item.Path, newItemPath);
                }
            }
        }

        private static string RenamePathBase(string referenceToRename, string source, string destination)
        {
            var relativePath = PathEx.GetRelativePath(source, referenceToRename);
            return Path.Combine(destination, relativePath);
        }

        private void CopyFile(FileSystemReference source, FileSystemReference destination)
        {
            var sourceFilePath = this.GetDeviceRelativePath(source);
            var destinationFilePath = this.GetDeviceRelativePath(destination);
            this.remoteIsolatedStorage.CopyFile(sourceFilePath, destinationFilePath);
        }

        private void CreateDirectory(string devicePath)
        {
            this.remoteIsolatedStorage.CreateDirectory(devicePath);
        }

        /// <summary>
        /// Combines LiveSync with the reference's path relative to RootReference, so a relative
        /// path of www\index.html becomes LiveSync\www\index.html.
        /// </summary>
        private string GetDeviceRelativePath(FileSystemReference reference)
        {
            return Path.Combine(LiveSyncFolder, reference.CreateRelativePath(this.RootReference));
        }            
    }
}
