/*
 * Before a LivePatch is published, syncs the project to the cloud, using a configuration from the
 * deployment context with Release passed as the default. The work runs as a busy action with the
 * message Syncing project..., and a new instance is made for each import.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.LivePatch;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;

namespace Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VsLivePatchPublishViewModel : LivePatchPublishViewModel
    {
        [Import]
        public IContextProvider<ICloudSyncContext> CloudSyncContextProvider { get; set; }

        [Import]
        public ILivePatchService LivePatchService { get; set; }

        protected async override Task PrePublish()
        {
            // Awaiting the busy action keeps PrePublish from completing until the sync task
            // finishes.
            await ExecuteBusyActionAsync(async () =>
            {
                // DeploymentContextProvider comes from the base class and must already hold a
                // context here.
                var configuration = DeploymentContextProvider.Context.GetConfigurationOrDefault("Release");
                await CloudSyncContextProvider.Context.SyncProjectAsync(configuration);
            }, "Syncing project...");
        }
    }
}
