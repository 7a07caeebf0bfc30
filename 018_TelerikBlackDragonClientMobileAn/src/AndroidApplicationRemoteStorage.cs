/*
 * Mirrors a local project onto an Android device for live sync. Saved files are pushed straight to
 * the application's storage through the device's sync service, while deletes, renames, copies and
 * new directories are only queued as commands in a commands file. A batch begins with
 * InitializeBatchOperationAsync, which creates a fresh commands file and makes sure the storage
 * exists. The Core operations then run, and CompleteBatchAsync appends view commands, pushes the
 * commands file itself and asks the live sync service to act on it.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Common;
    using Common.Data.MobileService;
    using Common.Helpers;
    using Common.IO;
    using MadBee;

    public class AndroidApplicationRemoteStorage : RemoteStorageBase
    {
        private readonly IDevice device;
        private readonly string applicationIdentifier;
        private readonly string liveSyncUrl;
        private readonly FileSystemReference commandsFileReference;
        private readonly AndroidApplicationLiveSyncService liveSyncService;
        
        /// <summary>
        /// Created anew for each batch; the delete, rename, copy and directory methods write into
        /// it, so they need InitializeBatchOperationAsync to have run first.
        /// </summary>
        private LiveSyncCommandsFile commandsFile;
        /// <summary>
        /// Set by every SaveCoreAsync call and cleared at the end of CompleteBatchAsync, so a batch
        /// with only deletes or renames enqueues no sync-files command.
        /// </summary>
        private bool syncFiles;

        private SyncService syncService;

        public AndroidApplicationRemoteStorage(ILiveSyncContext liveSyncContext, IDevice device, string targetConfiguration, string applicationIdentifier, string liveSyncUrl, int liveSyncVersion)
            : base(liveSyncContext, targetConfiguration, DevicePlatform.Android)
        {
            this.device = device;
            this.applicationIdentifier = applicationIdentifier;
            this.liveSyncUrl = liveSyncUrl;
            this.liveSyncService = new AndroidApplicationLiveSyncService(this.device, this.applicationIdentifier, liveSyncVersion);
            this.commandsFileReference = this.RootReference.CreateCombinedPath("telerik.livesync.commands");
        }

        /// <summary>
        /// Caches the device's sync service on first use; if the device returns null, nothing is
        /// cached and the next read asks the device again.
        /// </summary>
        private SyncService SyncService
        {
            get
            {
                if (this.syncService == null)
                {
                    this.syncService = this.device.SyncService;
                }

                return this.syncService;
            }

            set
            {
                this.syncService = value;
            }
        }

        protected override async Task InitializeBatchOperationAsync()
        {
            this.commandsFile = new LiveSyncCommandsFile();
            await this.liveSyncService.EnsureLiveSyncStorageExistsAsync();
        }

        protected override async Task CompleteBatchAsync(bool projectDeployed)
        {
            // A full deploy sends the live sync URL and reloads the start view; otherwise the
            // current view is refreshed, preceded by a sync-files command when files were pushed
            // in this batch.
            if (projectDeployed)
            {
                this.commandsFile.EnqueueDeployProjectCommand(this.liveSyncUrl);
                this.commandsFile.EnqueueReloadStartViewCommand();
            }
            else
            {
                if (this.syncFiles)
                {
                    this.commandsFile.EnqueueSyncFilesCommand();
                }

                this.commandsFile.EnqueueRefreshCurrentViewCommand();
            }

            // Writing the commands file goes through SaveCoreAsync, which itself sets syncFiles to
            // true, so the flag must be cleared after this and not before.
            await this.SaveCoreAsync(this.commandsFileReference, this.commandsFile.GetFileContents());
            await this.liveSyncService.LiveSyncAsync(this.commandsFile);
            this.syncFiles = false;
        }

        protected override Task SaveCoreAsync(FileSystemReference reference, IFileContents contents)
        {
            return TaskFactories.DefaultFactory.StartNew(() =>
            {
                this.syncFiles = true;
                string remotePath = this.ConvertToRemotePath(reference);
                // Queues the relative path so the live sync service can check access rights on its
                // directories; this happens even when no sync service is available and the push is
                // skipped.
                this.liveSyncService.EnqueueDirectoriesForAccessRightsCheck(this.ConvertToRelativePath(reference));

                if (this.SyncService != null)
                {
                    using (var stream = contents.OpenRead())
                    {
                        var syncResult = this.SyncService.PushStream(stream, remotePath, new NullSyncProgressMonitor());
                        // Any non-success result fails the task with an IOException naming the
                        // local path and the sync service's message.
                        if (syncResult.Code != SyncResultCode.Success)
                        {
                            string message = string.Format("Unable to sync file '{0}': {1}", reference.Path, syncResult.Message);
                            throw new IOException(message);
                        }
                    }
                }
            });
        }

        protected override Task DeleteCoreAsync(FileSystemReference reference)
        {
            return Task.Run(() =>
            {
                this.commandsFile.EnqueueDeleteCommand(this.ConvertToRelativePath(reference), reference.IsDirectory);
            });
        }

        protected override Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference)
        {
            return Task.Run(() => 
            {
                this.commandsFile.EnqueueRenameCommand(this.ConvertToRelativePath(oldReference), this.ConvertToRelativePath(newReference), oldReference.IsDirectory);
            });
        }

        protected override Task CreateDirectoryCoreAsync(FileSystemReference reference)
        {
            return Task.Run(() =>
            {
                this.commandsFile.EnqueueCreateDirectoryCommand(this.ConvertToRelativePath(reference));
            });
        }

        protected override Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination)
        {
            return Task.Run(() =>
            {
                this.commandsFile.EnqueueCopyFileCommand(this.ConvertToRelativePath(source), this.ConvertToRelativePath(destination));
            });
        }

        private string ConvertToRelativePath(FileSystemReference reference)
        {
            string relativePath = reference.CreateRelativePath(this.RootReference);
            return relativePath.ToUnixStyle();
        }

        /// <summary>
        /// For example, a file at root\www\index.html gives www\index.html, which is joined under
        /// the live sync service's Location and then converted with ToUnixStyle.
        /// </summary>
        private string ConvertToRemotePath(FileSystemReference reference)
        {
            string relativePath = reference.CreateRelativePath(this.RootReference);
            string remotePath = Path.Combine(this.liveSyncService.Location, relativePath);
            return remotePath.ToUnixStyle();
        }
    }
}
