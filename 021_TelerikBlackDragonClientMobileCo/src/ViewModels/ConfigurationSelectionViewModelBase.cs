/*
 * Base for view models that offer a choice of configurations tied to a deployment context. After
 * composition sets the imports, it subscribes to the context provider. When a context is
 * registered, it stores that context and calls the subclass's InitializeConfigurations. Subclasses
 * fill the list with LoadConfigurations and restore a choice with SelectConfiguration.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public abstract class ConfigurationSelectionViewModelBase : ItemSelectionViewModel<ConfigurationViewModel>, IPartImportsSatisfiedNotification
    {
        private IDeploymentContext deploymentContext;

        [Import]
        public IContextProvider<IDeploymentContext> ContextProvider { get; set; }

        /// <summary>
        /// This is null until a context is registered, so subclasses should use it only from
        /// InitializeConfigurations or later.
        /// </summary>
        protected IDeploymentContext DeploymentContext
        {
            get { return this.deploymentContext; }
        }

        /// <summary>
        /// Composition calls this after ContextProvider has been set, which is why the subscription
        /// is made here and not in a constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.ContextProvider.SubscribeForContextRegistered(this.OnContextRegistered);
        }

        private void OnContextRegistered(IDeploymentContext deploymentContext)
        {
            this.deploymentContext = deploymentContext;

            this.InitializeConfigurations();
        }

        protected abstract void InitializeConfigurations();

        protected void LoadConfigurations(IEnumerable<string> configurations)
        {
            var items = ConfigurationViewModel.CreateFrom(configurations);
            this.LoadItems(items);
        }

        protected void SelectConfiguration(string configuration)
        {
            // The first item whose value matches through EqualsOrdinalIgnoreCase is chosen. If
            // nothing matches, the current selection is left unchanged.
            var selectedConfiguration = this.ProtectedItems.FirstOrDefault(configurationItem => configurationItem.Value.EqualsOrdinalIgnoreCase(configuration));
            if (selectedConfiguration != null)
            {
                this.SelectedItem = selectedConfiguration;
            }
        }
    }
}
