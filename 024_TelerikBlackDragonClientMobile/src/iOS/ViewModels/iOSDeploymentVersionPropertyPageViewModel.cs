/*
 * Lets the user pick the iOS deployment target version for a project. Loading runs as a busy
 * action: the project's framework builds a schema key, that schema's deployment targets fill the
 * item list, and the project's current target is selected if it has one. Each selection change
 * marks the project property as changed, and saving writes the selected version back to project
 * metadata.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSDeploymentVersionPropertyPageViewModel : PropertyPageViewModelBase<Version>
    {
        #region Properties

        [Import]
        public ISchemaProvider SchemaProvider { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        #endregion

        #region Methods

        protected override void LoadProjectProperties()
        {
            this.ExecuteBusyActionAsync(this.LoadDeploymentTargetsAsync);
        }

        private async Task LoadDeploymentTargetsAsync()
        {
            // Any failure while fetching or reading the schema is logged and swallowed, so the
            // page keeps whatever items and selection it had reached.
            try
            {
                var framework = this.ProjectMetadata.GetFramework();
                // If the framework value were 7.0, the key would be "IOS.7.0".
                var schemaKey = string.Format("IOS.{0}", framework);
                var schema = await this.SchemaProvider.GetSchemaAsync(schemaKey);
                var deploymentTargets = schema.GetDeploymentTargets();

                LoadItems(deploymentTargets);

                var deploymentProjectTarget = this.ProjectMetadata.GetDeploymentTarget();
                // With no target stored in the project, the selection is left as LoadItems set it.
                if (deploymentProjectTarget != null)
                {
                    this.SelectedItem = deploymentProjectTarget;
                }
            }
            catch (Exception e)
            {
                this.Logger.LogException(e);
            }
        }

        public override void SaveProjectProperties()
        {
            ProjectMetadata.SetDeploymentTarget(base.SelectedItem);
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            // The base handler runs first, and then the page is flagged as changed so the new
            // version can be saved.
            base.OnSelectedItemChanged(eventArgs);
            this.RaiseProjectPropertyChanged();
        }

        #endregion
    }
}
