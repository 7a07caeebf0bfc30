/*
 * Tracks whether the currently selected project is linked with the cloud, so that derived commands
 * can take that into account in CanExecute. Whenever the selection changes, and once after imports
 * are satisfied, the selected project is read into CurrentProject. Setting CurrentProject moves
 * the LinkedStateChanged subscription from the old node to the new one and then re-reads the link
 * state. The flag raises CanExecuteChanged only when its value actually flips.
 */
namespace Telerik.BlackDragon.Client.CloudProjects.Commands {
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Services;

    public abstract class LinkWithCloudCommandBase : DeploymentCommandBase, IPartImportsSatisfiedNotification {
        private bool isLinkedToCloud;
        private WelmelinProjectNode currentProject;

        /// <summary>
        /// When CurrentProject is null, nothing updates this flag, so it keeps the value it had for
        /// the last non-null project.
        /// </summary>
        public bool IsLinkedWithCloud {
            get {
                return this.isLinkedToCloud;
            }

            set {
                if (this.IsLinkedWithCloud != value) {
                    this.isLinkedToCloud = value;
                    this.RaiseCanExecuteChanged();
                }
            }
        }

        public WelmelinProjectNode CurrentProject {
            get {
                return this.currentProject;
            }

            set {
                if (this.currentProject != value) {
                    // The handler is moved before the field changes, so the old node can never
                    // keep calling into this command after it is deselected.
                    this.OnCurrentProjectChanging(this.currentProject, value);
                    this.currentProject = value;
                    this.OnCurrentProjectChanged();
                }
            }
        }

        /// <summary>
        /// This hides the base DeploymentCommandBase property of the same name; code typed as this
        /// class reads this import, while the base class reads its own.
        /// </summary>
        [Import]
        public new IDialogService DialogService { get; set; }

        public override void OnImportsSatisfied() {
            // The base call runs first so that its build event subscriptions are in place before
            // the project is read.
            base.OnImportsSatisfied();
            this.CurrentProject = this.SelectionService.CurrentProject<WelmelinProjectNode>();
        }

        protected override void OnSolutionSelectionChanged() {
            base.OnSolutionSelectionChanged();
            this.CurrentProject = this.SelectionService.CurrentProject<WelmelinProjectNode>();
        }

        protected void RefreshIsSyncedWithCloud() {
            if (this.CurrentProject != null) {
                this.IsLinkedWithCloud = this.CurrentProject.IsLinkedWithCloud();
            }
        }

        private void OnCurrentProjectChanging(WelmelinProjectNode oldValue, WelmelinProjectNode newValue) {
            if (oldValue != null) {
                oldValue.LinkedStateChanged -= this.LinkedStateChanged;
            }

            if (newValue != null) {
                newValue.LinkedStateChanged += this.LinkedStateChanged;
            }
        }

        private void LinkedStateChanged(object sender, EventArgs e) {
            this.RefreshIsSyncedWithCloud();
        }

        private void OnCurrentProjectChanged() {
            this.RefreshIsSyncedWithCloud();
        }
    }
}
