/*
 * Watches registered projects for items being added, deleted or changed, and batches the matching
 * remote-storage work. Each event queues one action keyed by the item's file reference, and a
 * later event for the same item replaces the earlier one. Bursts are throttled, so one second
 * after the last event the pending dictionary is swapped out under a lock. The batch then goes to
 * the subclass's HandlePendingOperationsCoreAsync, and any failure is logged. OnImportsSatisfied
 * must run for anything to be tracked, and only projects registered after that point are
 * subscribed.
 */
namespace Telerik.BlackDragon.Client.Mobile.Controllers {
    using System;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;
    using WelmelinProject;
    using Microsoft.VisualStudioTools.Project;
    using Common.IO;
    using Telerik.BlackDragon.Client.CloudProjects;
    using Telerik.BlackDragon.Client.Logging;

    public abstract class FileSystemOperationDependantController : IController, IPartImportsSatisfiedNotification {
        // Fields Declaration

        private static readonly TimeSpan observeInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Each queued item is pushed here. For example, twenty saves half a second apart yield a
        /// single flush one second after the last save.
        /// </summary>
        private readonly Subject<FileSystemReference> observeSubject;
        /// <summary>
        /// This lock guards pendingOperations between the event handlers and the flush.
        /// </summary>
        private readonly object objectLock = new object();
        /// <summary>
        /// The dictionary is replaced on every flush, so the field is not readonly. Keying by
        /// reference means an add followed by a delete inside one window leaves only the delete.
        /// </summary>
        private IDictionary<FileSystemReference, Action> pendingOperations;


        // Properties Declaration

        [Import]
        public IWelmelinProjectRegistry ProjectRegistry { get; set; }

        [Import]
        public ILogger Logger { get; set; }


        // Constructors

        public FileSystemOperationDependantController() {
            this.observeSubject = new Subject<FileSystemReference>();
            this.observeSubject.Throttle(FileSystemOperationDependantController.observeInterval)
                               .Subscribe(itemReference => this.HandlePendingOperationsAsync());
            this.pendingOperations = new Dictionary<FileSystemReference, Action>();
        }


        // Methods Declaration

        public void OnImportsSatisfied() {
            // Projects registered before this point raise no events here, because no existing
            // registrations are enumerated.
            this.ProjectRegistry.Registered += this.OnProjectRegistered;
            this.ProjectRegistry.Unregistered += this.OnProjectUnregistered;
        }

        protected abstract void CreateOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference);

        protected abstract void DeleteOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference);

        protected abstract void UpdateOnRemoteStorage(WelmelinProjectNode projectNode, FileSystemReference itemReference);

        /// <summary>
        /// The dictionary passed here is owned by this call alone, since the field already points
        /// to a fresh one.
        /// </summary>
        protected abstract Task HandlePendingOperationsCoreAsync(IDictionary<FileSystemReference, Action> operations);


        private void OnProjectRegistered(object sender, EventArgs<WelmelinProjectNode> eventArgs) {
            this.SubscribeFileSystemEvents(eventArgs.Value);
        }

        private void OnProjectUnregistered(object sender, EventArgs<WelmelinProjectNode> eventArgs) {
            this.UnsubscribeFileSystemEvents(eventArgs.Value);
        }


        /// <summary>
        /// Handlers are instance method groups, so UnsubscribeFileSystemEvents removes exactly the
        /// delegates added here.
        /// </summary>
        protected virtual void SubscribeFileSystemEvents(WelmelinProjectNode projectNode) {
            projectNode.ItemAdded += OnProjectItemAdded;
            projectNode.ItemDeleted += OnProjectItemDeleted;
            projectNode.ItemChanged += OnProjectItemChanged;
        }

        protected virtual void UnsubscribeFileSystemEvents(WelmelinProjectNode projectNode) {
            projectNode.ItemAdded -= OnProjectItemAdded;
            projectNode.ItemDeleted -= OnProjectItemDeleted;
            projectNode.ItemChanged -= OnProjectItemChanged;
        }


        private void OnProjectItemAdded(object sender, HierarchyNodeEventArgs eventArgs) {
            // The sender is cast to WelmelinProjectNode. This holds only because handlers are
            // attached solely to those nodes in SubscribeFileSystemEvents.
            this.RegisterRemoteStorageOperation(eventArgs.Child, (WelmelinProjectNode)sender, this.CreateOnRemoteStorage);
        }

        /// <summary>
        /// Deletes and changes follow the same path as adds and differ only in the hook that gets
        /// queued.
        /// </summary>
        private void OnProjectItemDeleted(object sender, HierarchyNodeEventArgs eventArgs) {
            this.RegisterRemoteStorageOperation(eventArgs.Child, (WelmelinProjectNode)sender, this.DeleteOnRemoteStorage);
        }

        private void OnProjectItemChanged(object sender, HierarchyNodeEventArgs eventArgs) {
            this.RegisterRemoteStorageOperation(eventArgs.Child, (WelmelinProjectNode)sender, this.UpdateOnRemoteStorage);
        }


        protected virtual void RegisterRemoteStorageOperation(
            HierarchyNode hierarchyNode, WelmelinProjectNode projectNode, Action<WelmelinProjectNode, FileSystemReference> remoteOperation) {
            // Non-member items and virtual folders are dropped, and nothing is queued for them.
            if (!hierarchyNode.IsNonMemberItem && !(hierarchyNode is VirtualFolderNode)) {
                var folderNode = hierarchyNode as FolderNode;
                // Folder nodes become directory references and every other node becomes a plain
                // reference, both built from the node's Url.
                FileSystemReference itemReference = folderNode != null ? FileSystemReference.CreateDirectory(hierarchyNode.Url) : FileSystemReference.Create(hierarchyNode.Url);
                this.RegisterOperation(itemReference, projectNode, remoteOperation);
            }
        }

        protected void RegisterOperation(
            FileSystemReference itemReference, WelmelinProjectNode projectNode, Action<WelmelinProjectNode, FileSystemReference> remoteOperation) {
            lock (this.objectLock) {
                // The closure captures the project and reference and runs only at flush time, so
                // the last write for a key wins.
                this.pendingOperations[itemReference] = () => remoteOperation(projectNode, itemReference);
            }

            // The push happens outside the lock, and each push restarts the one-second quiet
            // window.
            this.observeSubject.OnNext(itemReference);
        }

        private async Task HandlePendingOperationsAsync() {
            IDictionary<FileSystemReference, Action> operations = null;

            lock (this.objectLock) {
                operations = this.pendingOperations;
                // Events that arrive while the core handler runs go into the new dictionary and
                // trigger a later flush.
                this.pendingOperations = new Dictionary<FileSystemReference, Action>();
            }

            try {
                await this.HandlePendingOperationsCoreAsync(operations);
            }
            catch (Exception exception) {
                // Nobody awaits this flush, so a failed batch is logged here instead of being lost
                // unobserved.
                this.Logger.LogException(exception);
            }
        }
    }
}
