using System;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.iOS {
    internal partial class iOSSimulatorApplication {
        /// <summary>
        /// The simulator service is the one the container shares, looked up on first use.
        /// </summary>
        public iOSSimulatorApplication(string identifier, iOSSimulatorDevice device, ProjectFramework framework)
            : base(identifier, device, framework) {
            this.iOSSimulatorRemoteService = new Lazy<iOSSimulatorRemoteService>(() => ServiceLocator.Current.GetInstance<iOSSimulatorRemoteService>());
        }
    }
}
