/*
 * Contract for keeping one remote storage per mobile application, with registration and
 * unregistration, requested or direct file synchronization, and events for each. In the
 * implementation below, a second registration for an application that already has a storage is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IMobileDevicesStorageService
    {
        IEnumerable<KeyValuePair<IMobileApplication, IRemoteStorage>> RegisteredStorages { get; }

        event EventHandler<RemoteStorageEventArgs> StorageRegistered;

        event EventHandler<RemoteStorageEventArgs> StorageUnregistered;

        event EventHandler<RemoteStorageEventArgs> SynchronizeRequested;

        Task SynchronizeFilesAsync(IMobileApplication mobileApplication, IEnumerable<Common.IO.FileSystemReference> fileReferences, bool projectDeployed);

        void RegisterStorage(IMobileApplication mobileApplication, IRemoteStorage remoteStorage, bool shouldSynchronize);

        void UnregisterStorage(IMobileApplication mobileApplication);

        void RequestFullSynchronization(IMobileApplication mobileApplication);
    }
}
