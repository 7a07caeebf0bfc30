/*
 * Mirrors project file operations onto one Android device under a fixed remote folder,
 * implementing the storage hooks of RemoteStorageBase for the Android platform. Each Core method
 * maps the local FileSystemReference to a device path with ConvertToRemotePath, then runs the
 * device call on a task from TaskFactories.DefaultFactory, so callers get a Task instead of
 * blocking. File contents are pushed through the device's sync service, which is fetched lazily
 * and cached. Deletes, moves, copies and directory creation go through the device file system.
 * When a batch ends, CompleteBatchAsync runs the refresh callback given by the creator.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using NullSyncProgressMonitor = Telerik.BlackDragon.Client.Mobile.MadBee.NullSyncProgressMonitor;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using IDevice = Telerik.BlackDragon.Client.Mobile.MadBee.IDevice;
    /// <summary>
    /// Bound to a single device and a single remote root folder; the base class receives the target
    /// configuration and the Android platform.
    /// </summary>
    public class AndroidRemoteStorage : RemoteStorageBase
    {
        private readonly IDevice device;
        private readonly string remotePath;
        /// <summary>
        /// Invoked once per completed batch; it is stored as given and never null-checked here.
        /// </summary>
        private readonly Func<Task> refreshAsync;

        /// <summary>
        /// Null until the SyncService property is first read.
        /// </summary>
        private SyncService syncService;

        public AndroidRemoteStorage(ILiveSyncContext liveSyncContext, IDevice device, string targetConfiguration, string remotePath, Func<Task> refreshAsync)
            : base(liveSyncContext, targetConfiguration, DevicePlatform.Android)
        {
            this.device = device;
            this.remotePath = remotePath;
            this.refreshAsync = refreshAsync;
        }

        /// <summary>
        /// projectDeployed is ignored, so the refresh callback runs after every batch, whether or
        /// not anything was deployed.
        /// </summary>
        protected override Task CompleteBatchAsync(bool projectDeployed)
        {
            return this.refreshAsync();
        }

        private SyncService SyncService
        {
            get
            {
                // The device's sync service is read on first use and kept. If the device returns
                // null, the field stays null and the next read asks the device again.
                return this.syncService ?? (this.syncService = this.device.SyncService);
            }

            set
            {
                this.syncService = value;
            }
        }

        protected override Task SaveCoreAsync(FileSystemReference reference, IFileContents contents)
        {
            return TaskFactories.DefaultFactory.StartNew(() =>
                                                             {
                                                                 // The path is computed inside the task, so a failure
                                                                 // in path conversion faults the returned task
                                                                 // instead of throwing to the caller.
                                                                 string fullRemotePath = this.ConvertToRemotePath(reference);

                                                                 // Read once into a local so the null check and the
                                                                 // push use the same instance.
                                                                 var syncService = this.SyncService;
                                                                 // With no sync service available, the save completes
                                                                 // successfully without pushing anything.
                                                                 if (syncService != null)
                                                                 {
                                                                     // The content stream is disposed after the push,
                                                                     // whether the push succeeded or threw.
                                                                     using (var stream = contents.OpenRead())
                                                                     {
                                                                         var syncResult = syncService.PushStream(stream, fullRemotePath, new NullSyncProgressMonitor());
                                                                         // A non-zero result code means the push failed. It
                                                                         // becomes an IOException carrying the local path and
                                                                         // the service message, and that exception faults the
                                                                         // returned task.
                                                                         if (syncResult.Code != 0)
                                                                         {
                                                                             string errorMessage = string.Format("Unable to sync file '{0}': {1}", reference.Path, syncResult.Message);
                                                                             throw new IOException(errorMessage);
                                                                         }
                                                                     }
                                                                 }
                                                             });
        }

        protected override Task DeleteCoreAsync(FileSystemReference reference)
        {
            return TaskFactories.DefaultFactory.StartNew(() =>
                                                             {
                                                                 string fullRemotePath = this.ConvertToRemotePath(reference);
                                                                 // There is no existence check here, so what happens
                                                                 // for a missing path depends on the device file
                                                                 // system.
                                                                 this.device.FileSystem.Delete(fullRemotePath);
                                                             });
        }

        protected override Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference)
        {
            return TaskFactories.DefaultFactory.StartNew(() =>
                                                             {
                                                                 string oldRemotePath = this.ConvertToRemotePath(oldReference);
                                                                 string newRemotePath = this.ConvertToRemotePath(newReference);
                                                                 this.device.FileSystem.Move(oldRemotePath, newRemotePath);
                                                             });
        }

        protected override Task CreateDirectoryCoreAsync(FileSystemReference reference)
        {
            return TaskFactories.DefaultFactory.StartNew(() =>
                                                             {
                                                                 string fullRemotePath = this.ConvertToRemotePath(reference);
                                                                 // The existence check makes repeated calls harmless:
                                                                 // any existing entry at the path is left untouched.
                                                                 if (!this.device.FileSystem.Exists(fullRemotePath))
                                                                 {
                                                                     this.device.FileSystem.MakeDirectory(fullRemotePath);
                                                                 }
                                                             });
        }

        protected override Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination)
        {
            return TaskFactories.DefaultFactory.StartNew(() =>
                                                             {
                                                                 string fullRemoteSourcePath = this.ConvertToRemotePath(source);
                                                                 string fullRemoteDestinationPath = this.ConvertToRemotePath(destination);

                                                                 this.device.FileSystem.Copy(fullRemoteSourcePath, fullRemoteDestinationPath);
                                                             });
        }

        /// <summary>
        /// Example: with remotePath "/sdcard/app" and a relative path "www\index.html",
        /// Path.Combine on Windows yields "/sdcard/app\www\index.html". This is why the combined
        /// path is passed through PathEx.ToUnixStyle before it is used on the device.
        /// </summary>
        private string ConvertToRemotePath(FileSystemReference reference)
        {
            string localRelativeRemotePath = reference.CreateRelativePath(this.RootReference);
            string fullRemotePath = Path.Combine(this.remotePath, localRelativeRemotePath);
            string androidStyleRemotePath = PathEx.ToUnixStyle(fullRemotePath);
            return androidStyleRemotePath;
        }
    }
}
