/*
 * Clones a remote repository into a cloud application through the imported remote version-control
 * service, passing CloneData and RemoteUrl, and keeps the application the service returns.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.VersionControl.Services;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloudAppCloneRemoteViewModel : CloudAppCloneViewModelBase
    {
        public global::Telerik.BlackDragon.Common.Data.VersionControlService.ApplicationCloneData CloneData { get; set; }

        /// <summary>
        /// Stays null until a clone completes, and only CloneCoreAsync sets it, from the service
        /// result.
        /// </summary>
        public TapApplication ApplicationData { get; private set; }

        [Import]
        public IRemoteVersionControlService VersionControlService { get; set; }

        protected override async Task CloneCoreAsync()
        {
            this.ApplicationData = await this.VersionControlService.CloneAsync(this.CloneData, this.RemoteUrl).OnDefaultScheduler();
        }
    }
}
