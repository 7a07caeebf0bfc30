/*
 * Clones the repository at RemoteUrl into the local FilePath through the imported local
 * version-control service. The base class wraps this call with validation, retries and the dialog
 * result.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.VersionControl.Services;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloudAppCloneLocalViewModel : CloudAppCloneViewModelBase
    {
        [Import]
        public ILocalVersionControlService VersionControlService { get; set; }

        public string FilePath { get; set; }

        protected override Task CloneCoreAsync()
        {
            return this.VersionControlService.CloneAsync(this.FilePath, RemoteUrl);
        }
    }
}
