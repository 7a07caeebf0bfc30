/*
 * Immutable event data pairing a remote storage with its mobile application;
 * MobileDevicesStorageService creates a new instance for each registered, unregistered or
 * synchronize-requested event it raises. Both values are stored exactly as given, with no null
 * checks.
 */
using System;
using Telerik.BlackDragon.Client.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class RemoteStorageEventArgs : EventArgs
    {
        private readonly IRemoteStorage remoteStorage;
        private readonly IMobileApplication mobileApplication;

        public IRemoteStorage RemoteStorage
        {
            get
            {
                return this.remoteStorage;
            }
        }

        public IMobileApplication MobileApplication
        {
            get
            {
                return this.mobileApplication;
            }
        }

        public RemoteStorageEventArgs(IRemoteStorage remoteStorage, IMobileApplication mobileApplication)
        {
            this.remoteStorage = remoteStorage;
            this.mobileApplication = mobileApplication;
        }
    }
}
