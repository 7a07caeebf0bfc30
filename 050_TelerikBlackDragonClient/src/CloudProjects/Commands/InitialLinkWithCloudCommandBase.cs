/*
 * Defines the menu command that opens the dialog for linking an existing project to the cloud. The
 * abstract base sets the caption and saves unsaved files before showing the dialog. It also
 * enables the command only while the project is not yet linked. A concrete subclass registers it
 * as menu command 296, requiring authentication and an active subscription.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CloudProjects.Views;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.CloudProjects.Commands
{
    public abstract class InitialLinkWithCloudCommandBase : LinkWithCloudCommandBase, IPartImportsSatisfiedNotification
    {
        protected override string DefaultCaption
        {
            get
            {
                return "Connect Code with Cloud";
            }
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project)
        {
            Utilities.SaveDirtyFiles();
            // The dialog call is asynchronous and not awaited, so the command returns before the
            // dialog closes.
            DialogService.ShowDialogAsync<LinkExistingProjectToCloudDialog>("MainWindow"); 
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && !this.IsLinkedWithCloud;
        }
    }

    [MenuCommand(296, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
    public class InitialLinkWithCloudCommandOnProject : InitialLinkWithCloudCommandBase
    { }
}
