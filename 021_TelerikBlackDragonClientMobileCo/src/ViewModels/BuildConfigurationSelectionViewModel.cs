/*
 * Selection list of build configurations that reads the initial choice from the deployment context
 * and writes every later choice back to it. Each import gets its own instance.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BuildConfigurationSelectionViewModel : ConfigurationSelectionViewModelBase
    {
        protected override void InitializeConfigurations()
        {
            // The context's value is captured before the items are loaded, so the selection
            // restored is the one the context held when it was registered.
            var deploymentToken = this.DeploymentContext.BuildConfiguration;

            this.LoadConfigurations(BuildConfigurationConstants.Configurations);
            this.SelectConfiguration(deploymentToken);
        }

        protected override void OnSelectedItemChanged(System.EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            // Only an actual selection is written back. Clearing the selection leaves the
            // context's value unchanged.
            if (this.HasSelectedItem)
            {
                this.DeploymentContext.BuildConfiguration = this.SelectedItem.Value;
            }
        }
    }
}
