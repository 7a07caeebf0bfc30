namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Client.IO;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.IO;
    using Telerik.BlackDragon.Common.Helpers;
    using Microsoft.VisualStudioTools.Project;

    /// <summary>
    /// Mirrors project file changes to every live-sync remote storage registered for a path, but
    /// only while the IDE is neither building nor debugging.
    /// </summary>
    public class LiveSyncController : FileSystemOperationDependantController
    {
        [Import]
        public DebuggerEngine.Services.IDebuggerStatusService DebuggerStatusService {get;set;}

        [Import]
        public IRemoteStorageRegistry StorageRegistry { get; set; }

        [Import]
        public ILiveSyncRegistry LiveSyncRegistry { get; set; }

        [Import]
        public ILocalStorage LocalStorage { get; set; }

        [Import]
        public Services.ILiveSyncFilesFilterFactory FilterFactory { get; set; }

        protected override void RegisterRemoteStorageOperation(HierarchyNode hierarchyNode, WelmelinProjectNode projectNode, Action<WelmelinProjectNode, FileSystemReference> remoteOperation)
        {
            // Changes made during a build or debug session are dropped here, never queued, so they
            // never reach the devices.
            if (this.DebuggerStatusService.IsNotBuildingAndNotDebugging())
            {
                base.RegisterRemoteStorageOperation(hierarchyNode, projectNode, remoteOperation);
            }
        }

        protected override void CreateOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference)
        {
            if (itemReference.IsDirectory)
            {
                this.StorageRegistry.ForEach(
                    itemReference,
                    remoteStorage =>
                    {
                        remoteStorage.CreateDirectory(itemReference);
                    });
            }
            else
            {
                // Contents are read once and the same data is sent to every storage that ForEach
                // visits.
                var fileContents = this.LocalStorage.GetContents(itemReference);

                this.StorageRegistry.ForEach(
                    itemReference,
                    remoteStorage =>
                    {
                        remoteStorage.Create(itemReference, fileContents);
                    });
            }
        }

        protected override void DeleteOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference)
        {
            this.StorageRegistry.ForEach(
                itemReference,
                remoteStorage =>
                {
                    remoteStorage.Delete(itemReference);
                });
        }

        protected override void UpdateOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference)
        {
            // Directories have nothing to save, so an update to a folder does nothing.
            if (!itemReference.IsDirectory)
            {
                var fileContents = this.LocalStorage.GetContents(itemReference);

                this.StorageRegistry.ForEach(
                    itemReference,
                    remoteStorage =>
                    {
                        remoteStorage.Save(itemReference, fileContents);
                    });
            }
        }

        protected override async Task HandlePendingOperationsCoreAsync(IDictionary<FileSystemReference, Action> operations)
        {
            // Keys and values are copied to arrays before any await, so the dictionary can change
            // afterwards without affecting this pass.
            var filesAndFolders = operations.Keys.ToArray();
            ICollection<Action> pendingOperations = operations.Values.ToArray();
            // Filters are refreshed before the file operations run, so the new platform filter is
            // already applied when they are mirrored.
            var filterReferences = filesAndFolders.Where(FileFilterHelper.IsFilterReference);

            if (filterReferences.Any())
            {
                var tasks = filterReferences.Select(this.UpdateFileFilterAsync);

                await Task.WhenAll(tasks).OnDefaultScheduler(); // The post expressions cannot be executed on thread pool as they will check whether a certain file is still in PackageExplorer, and this can be determined only in the UI thread
            }

            // Prepare remote storages, if we will have to work with multiple of them.
            bool shouldBatchOperations = pendingOperations.Count > 1;
            // Batching is only set up for more than one operation; a single change goes straight
            // to the storages.
            if (shouldBatchOperations)
            {
                this.StorageRegistry.BeginBatchOperation(filesAndFolders);
            }

            try
            {
                // Issue remote operation - for file live sync an operation will perform the desired action on all registered remote storages exactly once.
                pendingOperations.ForEach(remoteOperation => remoteOperation());
            }
            finally
            {
                if (shouldBatchOperations)
                {
                    // Begin and end receive the same set of paths. If an operation throws, this call
                    // still runs.
                    this.StorageRegistry.EndBatchOperation(filesAndFolders);
                }
            }
        }

        private async Task UpdateFileFilterAsync(FileSystemReference fileReference)
        {
            var context = this.LiveSyncRegistry.GetContext(fileReference);

            // Only paths inside a live-sync context get a new filter; other paths are skipped.
            if (context != null)
            {
                // The filter is built again from the ignore files under the context's root.
                var filter = await this.FilterFactory.Create(context.RootReference);

                context.FileFilter = filter.IsMatch;
            }
        }
    }
}
