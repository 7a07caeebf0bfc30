/*
 * Base for commands that act on the current project inside a deployment context. Build start,
 * completion and failure events toggle a private flag, and CanExecute turns false while a build
 * runs. Execution creates a DeploymentContext, publishes it to both context providers, runs the
 * subclass's core work and disposes the context afterwards.
 */
namespace Telerik.BlackDragon.Client.Mobile {
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using WelmelinProject;
    using Services;
    using Telerik.BlackDragon.Client.Commands;
    using Telerik.BlackDragon.Client.Project;

    public abstract class DeploymentCommandBase : CurrentProjectMenuCommand, IPartImportsSatisfiedNotification {
        bool isBuildRunning;
        /// <summary>
        /// This flag is set only by BuildManager events. If neither completion nor failure arrives,
        /// it stays true.
        /// </summary>
        bool IsBuildRunning {
            get {
                return this.isBuildRunning;
            }

            set {
                if (this.isBuildRunning != value) {
                    this.isBuildRunning = value;
                    // The change is posted to the imported SynchronizationContext instead of being
                    // raised inline, so listeners run on that context.
                    this.PostCanExecuteChanged();
                }
            }
        }

        [Import]
        public IBuildManager BuildManager { get; set; }

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public Services.ILiveSyncService LiveSyncService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public Client.Services.IProjectConfigurationService ProjectConfigurationService { get; set; }

        [Import]
        public IContextProvider<Deployment.IDeploymentContext> DeploymentContextProvider { get; set; }

        [Import]
        public IContextProvider<Deployment.ICloudSyncContext> CloudSyncContextProvider { get; set; }

        public virtual void OnImportsSatisfied() {
            this.BuildManager.BuildStarted += this.OnBuildStarted;
            // Completion and failure both clear the flag.
            this.BuildManager.BuildCompleted += this.OnBuildStopped;
            this.BuildManager.BuildFailed += this.OnBuildStopped;
        }

        private void OnBuildStarted(object sender, EventArgs eventArgs) {
            this.IsBuildRunning = true;
        }

        private void OnBuildStopped(object sender, EventArgs eventArgs) {
            this.IsBuildRunning = false;
        }

        protected void PostCanExecuteChanged() {
            this.SynchronizationContext.Post(this.RaiseCanExecuteChanged);
        }

        public override bool CanExecute() {
            return base.CanExecute() && !this.IsBuildRunning;
        }

        protected override void ExecuteCommandForProject(WelmelinProjectNode project) {
            // One context object serves both providers, and the using block disposes it even when
            // the core work throws.
            using (var context = this.CreateDeploymentContext(project)) {
                this.DeploymentContextProvider.Context = context;
                this.CloudSyncContextProvider.Context = context;
                this.ExecuteCommandForProjectCore(project);
            }
        }

        protected abstract void ExecuteCommandForProjectCore(WelmelinProjectNode project);

        protected virtual DeploymentContext CreateDeploymentContext(WelmelinProjectNode project) {
            var context = new DeploymentContext(project, this.LiveSyncService);

            var configPropName = this.ProjectConfigurationService.ActiveConfiguration;
            // With custom configurations the build always uses "Debug". For example, an active
            // "Release" gives BuildConfiguration "Debug" and Configuration "Release"; otherwise
            // both take the active value.
            context.BuildConfiguration = project.Metadata.HasCustomConfigurations() ? "Debug" : configPropName;
            context.Configuration = configPropName;
            return context;
        }
    }
}
