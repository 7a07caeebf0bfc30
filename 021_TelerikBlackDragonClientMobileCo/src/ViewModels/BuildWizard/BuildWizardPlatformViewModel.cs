/*
 * Platform-selection page for the build wizard. After MEF fills ItemImports with parts exported
 * under "BuildWizardPageItem", it loads the supported ones as adapters and recomputes on each
 * state change whether build configurations can be chosen. Moving forward carries a build request
 * built from the deployment context.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    using Mobile.Extensions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public sealed class BuildWizardPlatformViewModel : WizardPlatformViewModelBase
    {
        private bool enableBuildConfigurations = true;

        public bool EnableBuildConfigurations
        {
            get
            {
                return this.enableBuildConfigurations;
            }
            set
            {
                if (this.enableBuildConfigurations != value)
                {
                    this.enableBuildConfigurations = value;
                    this.RaisePropertyChanged("EnableBuildConfigurations");
                }
            }
        }

        [ImportMany("BuildWizardPageItem", typeof(IPlatformItemViewModel), AllowRecomposition = true)]
        public ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> ItemImports
        {
            get
            {
                return this.itemImports;
            }
        }

        public string ConfigurationHelpPageKey
        {
            get { return "BuildWizardPage"; }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            var items = GetItemsToImport();
            // The task is not awaited, so this method returns before loading ends, and Items fills
            // in as each feature status arrives.
            LoadItemsAsync(items);
        }

        protected override void OnStateChanged()
        {
            base.OnStateChanged();
            // Configurations are disabled only when the project has custom configurations and the
            // selected item is an Ion page.
            this.EnableBuildConfigurations = !this.DeploymentContextProvider.Context.ProjectMetadata.HasCustomConfigurations() || !this.SelectedItem.IsIonPage;
        }

        protected override void OnNavigationRequested()
        {
            var request = this.DeploymentContextProvider.Context.CreateBuildRequest(new DevicePlatform[0]);
            // Only data is passed, so nextPage stays null and RaiseNavigationRequested falls back
            // to the selected item's NextPageIdentifier.
            RaiseNavigationRequested(data: request);
        }
    }
}
