/*
 * Mirrors local project changes to server storage through the proxy service, making one call per
 * item and passing the project node with each call. The base class queues an operation only when
 * the project is not synchronizing, and the queued operations later run one after another on the
 * calling thread.
 */
namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Common.Helpers;
    using Telerik.BlackDragon.Common.IO;
    using Telerik.BlackDragon.Common.Tasks;
    using Telerik.BlackDragon.Client.IO;
    using Microsoft.VisualStudioTools.Project;


    public class ServerStorageController : FileSystemOperationDependantController
    {
        /// <summary>
        /// Shared stateless delegate that invokes each queued operation.
        /// </summary>
        private static readonly Action<Action> performOperation = remoteOperation => remoteOperation();

        [Import]
        public ILocalStorage LocalStorage { get; set; }

        [Import]
        public CloudProjects.Services.IServerStorageProxyService ServerStorageProxy { get; set; }

        protected override void RegisterRemoteStorageOperation(HierarchyNode hierarchyNode, WelmelinProjectNode projectNode, Action<WelmelinProjectNode, FileSystemReference> remoteOperation)
        {
            // While the project is synchronizing, the change is dropped rather than queued.
            if (!projectNode.IsSynchronizing)
            {
                base.RegisterRemoteStorageOperation(hierarchyNode, projectNode, remoteOperation);
            }
        }

        protected override void CreateOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference)
        {
            if (itemReference.IsDirectory)
            {
                this.ServerStorageProxy.CreateDirectory(projectNode, itemReference);
            }
            else
            {
                // Files send their current local contents, while directories send only the
                // reference.
                var fileContents = this.LocalStorage.GetContents(itemReference);
                this.ServerStorageProxy.Create(projectNode, itemReference, fileContents);
            }
        }

        protected override void DeleteOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference)
        {
            this.ServerStorageProxy.Delete(projectNode, itemReference);
        }

        protected override void UpdateOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference)
        {
            // Directories have no contents, so updating one does nothing.
            if (!itemReference.IsDirectory)
            {
                var fileContents = this.LocalStorage.GetContents(itemReference);
                this.ServerStorageProxy.Save(projectNode, itemReference, fileContents);
            }
        }

        protected override Task HandlePendingOperationsCoreAsync(IDictionary<FileSystemReference, Action> operations)
        {
            // Operations run synchronously, in the order the dictionary yields them, with no
            // batching; an exception stops the remaining ones and propagates to the caller.
            operations.Values.ForEach(performOperation);

            // All work has finished by now, so an already completed task is returned.
            return TaskHelpers.Completed();
        }
    }
}
