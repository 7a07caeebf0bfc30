/*
 * Remote storage that maps each file operation onto the simulator service by turning references
 * into paths relative to RootReference. Each operation returns the service's task, so an HTTP
 * failure reaches the caller. Completing a batch invokes the refresh callback supplied when the
 * storage is created.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.iOS {
    internal partial class iOSSimulatorStorage : RemoteStorageBase {
        private readonly Func<Task> refreshTask;
        private readonly Lazy<iOSSimulatorRemoteService> iOSSimulatorRemoteService;

        protected override Task CompleteBatchAsync(bool projectDeployed) {
            // Called once per batch whatever projectDeployed says. In the simulator application
            // this callback is the service's Refresh, so a single refresh request follows the
            // batch's changes.
            return this.refreshTask();
        }

        protected override Task SaveCoreAsync(FileSystemReference reference, IFileContents contents) {
            // The path is relative to the storage root, and the service appends it to its
            // storage/save route.
            var relativePath = reference.CreateRelativePath(this.RootReference);

            // The stream from OpenRead is passed on and sent as the request body.
            return this.iOSSimulatorRemoteService.Value.Save(relativePath, contents.OpenRead());
        }

        protected override Task DeleteCoreAsync(FileSystemReference reference) {
            var relativePath = reference.CreateRelativePath(this.RootReference);

            return this.iOSSimulatorRemoteService.Value.Delete(relativePath);
        }

        protected override Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference) {
            var relativeOldPath = oldReference.CreateRelativePath(this.RootReference);
            // Both references are made relative to the same RootReference before the rename is
            // sent.
            var relativeNewPath = newReference.CreateRelativePath(this.RootReference);
            return this.iOSSimulatorRemoteService.Value.Rename(relativeOldPath, relativeNewPath);
        }

        protected override Task CreateDirectoryCoreAsync(FileSystemReference reference) {
            // Despite its name, this variable holds the directory's own relative path.
            var relativeOldPath = reference.CreateRelativePath(this.RootReference);

            return this.iOSSimulatorRemoteService.Value.CreateDirectory(relativeOldPath);
        }

        protected override Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination) {
            var relativeSourcePath = source.CreateRelativePath(this.RootReference);
            // Source and destination share the root, as with rename.
            var relativeDestPath = destination.CreateRelativePath(this.RootReference);
            return this.iOSSimulatorRemoteService.Value.Copy(relativeSourcePath, relativeDestPath);
        }
    }
}
