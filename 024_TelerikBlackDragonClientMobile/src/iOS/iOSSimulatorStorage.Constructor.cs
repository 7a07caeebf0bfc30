using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.iOS {
    internal partial class iOSSimulatorStorage {
        /// <summary>
        /// refreshTask runs after each batch; the simulator service is the one the container
        /// shares, looked up on first use.
        /// </summary>
        public iOSSimulatorStorage(ILiveSyncContext liveSyncContext, string targetConfiguration, Func<Task> refreshTask)
            : base(liveSyncContext, targetConfiguration, DevicePlatform.iOS) {
            this.refreshTask = refreshTask;
            this.iOSSimulatorRemoteService = new Lazy<iOSSimulatorRemoteService>(() => ServiceLocator.Current.GetInstance<iOSSimulatorRemoteService>());
        }
    }
}
