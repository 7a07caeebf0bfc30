/*
 * Lists the project's custom configurations and writes the user's choice back to the deployment
 * context. GetIonAppPackageAddressCoreAsync later reads that value.
 */
using System;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Mobile.Deployment;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ConfigurationSelectionViewModel : ConfigurationSelectionViewModelBase
    {
        protected override void InitializeConfigurations()
        {
            var projectMetadata = this.DeploymentContext.ProjectMetadata;
            var currentConfiguration = this.DeploymentContext.Configuration;

            // Without custom configurations nothing is loaded or selected, and
            // DeploymentContext.Configuration keeps its current value.
            if (projectMetadata.HasCustomConfigurations())
            {
                var configurations = projectMetadata.GetConfigurations();
                this.LoadConfigurations(configurations);
                this.SelectConfiguration(currentConfiguration);
            }
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            // The guard keeps a cleared selection from writing a null value into the deployment
            // context.
            if (this.HasSelectedItem)
            {
                this.DeploymentContext.Configuration = this.SelectedItem.Value;
            }
        }
    }
}
