/*
 * Adds a menu command that removes the selected project's data from the cloud. It uses the
 * deployment context built by DeploymentCommandBase and is enabled only while no build runs and
 * the project is not linked.
 */
namespace Telerik.BlackDragon.Client.Mobile.Build.Commands {
    using System.ComponentModel.Composition;
    using WelmelinProject;
    using Microsoft.VisualStudioTools.Project;
    using Telerik.BlackDragon.Client.Analytics;
    using Telerik.BlackDragon.Client.CloudProjects.Commands;
    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.ServerClient;

    /// <summary>
    /// HideDisabled means the item disappears entirely when a build runs, or when the project
    /// is linked with the cloud.
    /// </summary>
    [Telerik.BlackDragon.Client.Commands.MenuCommand(341, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    public class RemoveProjectDataMenuCommand : LinkWithCloudCommandBase {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        protected override string DefaultCaption {
            get { return "Remove Project Data from Cloud"; }
        }

        /// <summary>
        /// The project file name goes into the menu text, e.g. a project file "App.proj" gives
        /// "Remove App.proj Data from Cloud".
        /// </summary>
        protected override string GetCaptionForProject(WelmelinProjectNode project) {
            return string.Format("Remove {0} Data from Cloud", project.GetProjectFileName());
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project) {
            project.RemoveProjectDataFromCloud();
        }

        /// <summary>
        /// Combines the base checks, including the build-running check, with the link flag that
        /// LinkWithCloudCommandBase keeps current.
        /// </summary>
        public override bool CanExecute() {
            return base.CanExecute() && !this.IsLinkedWithCloud;
        }
    }
}
