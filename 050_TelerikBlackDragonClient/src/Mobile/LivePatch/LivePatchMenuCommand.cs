/*
 * Menu command that saves unsaved files and then opens the LivePatch dialog over the main window.
 * Its attributes limit it to two project type GUIDs, require authentication and an active
 * subscription, turn on usage tracking, and tie it to a tenant feature with a user quota.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels;
using Telerik.BlackDragon.Client.Project;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.Mobile.LivePatch
{
    [MenuCommand(326, RequiresAuthentication = true, RequiresActiveSubscription = true,
        Identifier = "ShowLivePatchDialog",
        TrackCategory = "LivePatch", TrackUsage = true,
        VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
    [ProjectType(new[] { "070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6" })]
    [TenantFeature(ServiceType = "appbuilder", UserQuota = "AppManagerLiveSync")]
    public class LivePatchMenuCommand : PublishingCommandBase
    {
        protected override string DefaultCaption
        {
            // The ampersand marks the menu access key, which is M here.
            get { return "App&Manager LiveSync"; }
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project)
        {
            // Saving first puts editor changes into the project files before the dialog uses the
            // project.
            Utilities.SaveDirtyFiles();
            // The returned task is not awaited, so the command returns as soon as the dialog is
            // requested.
            DialogService.ShowDialogAsync<LivePatchDialog>("MainWindow");
        }
    }
}
