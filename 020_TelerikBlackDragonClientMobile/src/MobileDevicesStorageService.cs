/*
 * Keeps a concurrent map from each mobile application to its remote storage and mirrors every
 * successful add or remove into the imported remote storage registry. The Core helpers touch the
 * registry only when the dictionary operation succeeds, and the public methods raise events only
 * in that case. Synchronization is either requested, by raising SynchronizeRequested for
 * listeners, or done directly by SynchronizeFilesAsync, which saves file contents into the storage
 * inside one batch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Exported through MEF; both imported properties are set by the container after construction,
    /// so they are null inside the constructor.
    /// </summary>
    [Export(typeof(IMobileDevicesStorageService))]
    internal class MobileDevicesStorageService : IMobileDevicesStorageService
    {
        /// <summary>
        /// Applications implement IEquatable, so equal applications map to the same single entry.
        /// </summary>
        private readonly ConcurrentDictionary<IMobileApplication, IRemoteStorage> registeredStorages;

        #region Imports
        [Import]
        public IRemoteStorageRegistry RemoteStorageRegistry
        {
            get;
            set;
        }

        [Import]
        public Common.IO.IFileContentsProvider FileContentsProvider
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Returns the live dictionary; enumerating it does not throw on concurrent changes and may
        /// reflect them.
        /// </summary>
        public IEnumerable<KeyValuePair<IMobileApplication, IRemoteStorage>> RegisteredStorages
        {
            get
            {
                return this.registeredStorages;
            }
        }

        public event EventHandler<RemoteStorageEventArgs> StorageRegistered;

        public event EventHandler<RemoteStorageEventArgs> StorageUnregistered;

        public event EventHandler<RemoteStorageEventArgs> SynchronizeRequested;

        public MobileDevicesStorageService()
        {
            this.registeredStorages = new ConcurrentDictionary<IMobileApplication, IRemoteStorage>();
        }

        public async Task SynchronizeFilesAsync(IMobileApplication mobileApplication, IEnumerable<Common.IO.FileSystemReference> fileReferences, bool projectDeployed)
        {
            IRemoteStorage remoteStorage;
            // An application with no registered storage is skipped without error.
            if (!this.registeredStorages.TryGetValue(mobileApplication, out remoteStorage))
            {
                 return;
            }

            // The storage itself narrows the given references to those it will process.
            var processReferences = remoteStorage.ForProcessing(fileReferences);

            // All saves run inside one batch operation of the storage, and projectDeployed is
            // passed through to that batch.
            await remoteStorage.ExecuteAsBatchOperationAsync(async () =>
            {
                foreach (var fileReference in processReferences)
                {
                    // Each file's contents are awaited before the next file is read, so saves
                    // happen one at a time in the order returned above.
                    var fileContents = await this.FileContentsProvider.GetContentsAsync(fileReference).OnDefaultScheduler();
                    remoteStorage.Save(fileReference, fileContents);
                }
            }, projectDeployed);
        }

        public void RegisterStorage(IMobileApplication mobileApplication, IRemoteStorage remoteStorage, bool shouldSynchronize)
        {
            // Events fire only for a new entry; registering an application that already has a
            // storage keeps the old storage and raises nothing.
            if (this.RegisterStorageCore(mobileApplication, remoteStorage))
            {
                this.RaiseStorageRegistered(remoteStorage, mobileApplication);

                // The registration event is raised before any synchronization request, so
                // listeners learn of the storage first.
                if (shouldSynchronize)
                {
                    this.RaiseSynchronizeRequested(remoteStorage, mobileApplication);
                }
            }
        }

        /// <summary>
        /// Does not copy any files itself; it only raises SynchronizeRequested for an already
        /// registered application.
        /// </summary>
        public void RequestFullSynchronization(IMobileApplication mobileApplication)
        {
            IRemoteStorage remoteStorage;
            if (this.registeredStorages.TryGetValue(mobileApplication, out remoteStorage))
            {
                this.RaiseSynchronizeRequested(remoteStorage, mobileApplication);
            }             
        }

        private bool RegisterStorageCore(IMobileApplication mobileApplication, IRemoteStorage remoteStorage)
        {
            // The registry is updated only when the add succeeds, which keeps the registry and the
            // dictionary in step.
            if (this.registeredStorages.TryAdd(mobileApplication, remoteStorage))
            {
                this.RemoteStorageRegistry.Register(remoteStorage);
                return true;
            }

            return false;
        }

        public void UnregisterStorage(IMobileApplication mobileApplication)
        {
            IRemoteStorage remoteStorage;
            if (this.UnregisterStorageCore(mobileApplication, out remoteStorage))
            {
                this.RaiseStorageUnregistered(remoteStorage, mobileApplication);
            }
        }

        private bool UnregisterStorageCore(IMobileApplication mobileApplication, out IRemoteStorage remoteStorage)
        {
            // The removed storage is handed back so the unregistration event can carry it.
            if (this.registeredStorages.TryRemove(mobileApplication, out remoteStorage))
            {
                this.RemoteStorageRegistry.Unregister(remoteStorage);
                return true;
            }

            return false;
        }

        private void RaiseStorageRegistered(IRemoteStorage remoteStorage, IMobileApplication mobileApplication)
        {
            // Copying the delegate first avoids a null call if the last handler unsubscribes
            // between the check and the call.
            var handler = this.StorageRegistered;
            if (handler != null)
            {
                var eventArgs = new RemoteStorageEventArgs(remoteStorage, mobileApplication);
                handler(this, eventArgs);
            }
        }

        private void RaiseStorageUnregistered(IRemoteStorage remoteStorage, IMobileApplication mobileApplication)
        {
            var handler = this.StorageUnregistered;
            if (handler != null)
            {
                var eventArgs = new RemoteStorageEventArgs(remoteStorage, mobileApplication);
                handler(this, eventArgs);
            }
        }

        private void RaiseSynchronizeRequested(IRemoteStorage remoteStorage, IMobileApplication mobileApplication)
        {
            var handler = this.SynchronizeRequested;
            if (handler != null)
            {
                var eventArgs = new RemoteStorageEventArgs(remoteStorage, mobileApplication);
                handler(this, eventArgs);
            }
        }
    }
}
