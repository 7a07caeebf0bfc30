/*
 * Turns debugging off while any registered remote storage has a batch operation running, and back
 * on when none remains. Storage registration events hook each storage's batch start and completion
 * events. A locked set of storages with work under way decides when the status service is called:
 * only the change from empty to non-empty disables debugging.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Client.IO;
    using Client.Mobile;
    using Client.DebuggerEngine.Services;

    internal class DebugStatusController : IController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Being a set, a storage counts once however many batches it starts, and a single
        /// completion removes it.
        /// </summary>
        private readonly ISet<IRemoteStorage> pendingOperations;

        [Import]
        public IMobileDevicesStorageService StorageService { get; set; }

        [Import]
        public IDebuggerStatusService StatusService { get; set; }

        public DebugStatusController()
        {
            pendingOperations = new HashSet<IRemoteStorage>();
        }

        public void OnImportsSatisfied()
        {
            StorageService.StorageRegistered += OnStorageRegistered;
            StorageService.StorageUnregistered += OnStorageUnregistered;
        }

        private void OnStorageRegistered(object sender, RemoteStorageEventArgs eventArgs)
        {
            var remoteStorage = eventArgs.RemoteStorage;
            remoteStorage.BatchOperationStarted += OnBatchOperationStarted;
            remoteStorage.BatchOperationCompleted += OnBatchOperationCompleted;
        }

        private void OnStorageUnregistered(object sender, RemoteStorageEventArgs eventArgs)
        {
            var remoteStorage = eventArgs.RemoteStorage;
            // Removing the storage first means one unregistered in the middle of a batch no longer
            // keeps debugging disabled.
            RemovePendingOperation(remoteStorage);
            remoteStorage.BatchOperationStarted -= OnBatchOperationStarted;
            remoteStorage.BatchOperationCompleted -= OnBatchOperationCompleted;
        }

        private void OnBatchOperationStarted(object sender, EventArgs eventArgs)
        {
            var remoteStorage = (IRemoteStorage)sender;
            AddPendingOperation(remoteStorage);
        }

        private void OnBatchOperationCompleted(object sender, EventArgs eventArgs)
        {
            var remoteStorage = (IRemoteStorage)sender;
            RemovePendingOperation(remoteStorage);
        }

        private void AddPendingOperation(IRemoteStorage remoteStorage)
        {
            bool isFirstPendingOperation;
            lock (pendingOperations)
            {
                // Emptiness is read under the same lock as the change, but the status call is made
                // outside it. When storages A and B both start, only A's start disables debugging,
                // and only the later of their completions enables it again.
                isFirstPendingOperation = pendingOperations.Count == 0;
                pendingOperations.Add(remoteStorage);
            }
            
            if (isFirstPendingOperation)
            {
                StatusService.DisableDebugging();
            }
        }

        private void RemovePendingOperation(IRemoteStorage remoteStorage)
        {
            bool isLastPendingOperation;
            lock (pendingOperations)
            {
                pendingOperations.Remove(remoteStorage);
                // EnableDebugging is called whenever the set ends up empty, including when the
                // storage was never in it, such as an unregistration with no batch running.
                isLastPendingOperation = pendingOperations.Count == 0;
            }

            if (isLastPendingOperation)
            {
                StatusService.EnableDebugging();
            }
        }
    }
}
