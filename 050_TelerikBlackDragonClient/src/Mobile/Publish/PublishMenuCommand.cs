/*
 * Adds a menu command that saves all unsaved files and then opens the publish dialog for the
 * project the command runs on. The attributes tie it to the listed project types and set its
 * visibility, authentication, subscription and usage-tracking behavior.
 */
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Mobile.Publish;

namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    [MenuCommand(256, RequiresAuthentication = true, RequiresActiveSubscription = true, TrackUsage = true, TrackCategory = "Publish", Identifier = "ShowPublishDialog", VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    public class PublishMenuCommand : PublishingCommandBase
    {
        protected override string DefaultCaption
        {
            get { return "App &Stores"; }
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project)
        {
            // Unsaved editor changes are written to disk before the dialog opens. The dialog task
            // is not awaited, so the command returns right after starting it.
            Utilities.SaveDirtyFiles();
            this.DialogService.ShowDialogAsync<PublishDialog>("MainWindow");
        }
    }
}
