/*
 * Defines the "Synchronize with Cloud" menu commands, ids 339 and 340, which share one base. That
 * base saves dirty files and then syncs the project inside the deployment context. Only id 339
 * puts the project name into its caption.
 */
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Analytics;
using Telerik.BlackDragon.Client.CloudProjects.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.Mobile.Build.Commands
{
    public abstract class SynchronizeMenuCommandBase : LinkWithCloudCommandBase
    {
        protected override string DefaultCaption
        {
            // The "&" marks 'y' as the menu access key.
            get { return "S&ynchronize with Cloud"; }
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project)
        {
            // Saving first writes edits from open editors to disk before the sync reads the
            // project.
            Utilities.SaveDirtyFiles();
            project.SyncWithCloud(null);
        }

        public override bool CanExecute()
        {
            // The command is disabled, and hidden because of HideDisabled, while a build runs or
            // the project is linked.
            return base.CanExecute() && !this.IsLinkedWithCloud;
        }
    }

    [Telerik.BlackDragon.Client.Commands.MenuCommand(339, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    public class SynchronizeMenuCommand : SynchronizeMenuCommandBase
    {
        protected override string GetCaptionForProject(WelmelinProjectNode project)
        {
            return string.Format("S&ynchronize {0} with Cloud", project.GetProjectFileName());
        }
    }

    /// <summary>
    /// No caption override, so this variant keeps the caption the base command logic provides.
    /// </summary>
    [Telerik.BlackDragon.Client.Commands.MenuCommand(340, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    public class SynchronizeMenuCommandOnProject : SynchronizeMenuCommandBase { }
}
