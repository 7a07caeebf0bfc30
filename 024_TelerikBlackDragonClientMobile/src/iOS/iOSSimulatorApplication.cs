/*
 * A simulator-side application that gives live sync fixed settings and a storage that sends file
 * changes through the remote simulator service. Starting it completes at once without doing any
 * work.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.iOS {
    internal partial class iOSSimulatorApplication : MobileApplicationBase {
        private readonly Lazy<iOSSimulatorRemoteService> iOSSimulatorRemoteService;

        public override Task<ILiveSyncSettings> GetLiveSyncSettingsAsync()
        {
            // The same protocol version and Debug configuration are returned on every call.
            var result = new LiveSyncSettings() { ProtocolVersion = 1, Configuration = "Debug" };
            return Task.FromResult<ILiveSyncSettings>(result);
        }

        public override Task<Client.IO.IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings) {
            // The service's Refresh method becomes the storage's batch-completion callback, so
            // every finished sync batch sends one refresh request. The lazy service is resolved at
            // this point.
            var storage = new iOSSimulatorStorage(liveSyncContext, liveSyncSettings.Configuration, this.iOSSimulatorRemoteService.Value.Refresh);

            return TaskHelpers.FromResult<Client.IO.IRemoteStorage>(storage);
        }

        public override Task StartApplicationAsync() {
            return TaskHelpers.Completed();
        }
    }
}
