/*
 * Wizard page view model for choosing how to publish: after composition it loads the imported
 * publish-page items that pass a tenant feature check, and it waits for a deployment context to be
 * registered. Once that context arrives, it is stored, its ConfigurationChanged event is watched,
 * and the live-patch flag is read from the "Release" (or default) configuration. On navigation the
 * current flag is written back through the live-patch service, and the wizard moves on only if
 * that write succeeds. The stored deploymentContext is shared by the refresh and update paths, so
 * both expect OnContextRegistered to have run already.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class PublishPlatformViewModel : WizardPlatformViewModelBase
    {
        /// <summary>
        /// Backing flag for the live-patch checkbox: filled by RefreshLivePatchEnabledAsync and
        /// written back to the project by UpdateLivePatchState.
        /// </summary>
        private bool isLivePatchEnabled;
        /// <summary>
        /// Set by OnContextRegistered and null before that; both live-patch methods dereference it.
        /// </summary>
        private IDeploymentContext deploymentContext;

        /// <summary>
        /// Holds the ConfigurationChanged subscription and is disposed when the deployment context
        /// raises Disposing.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable eventSubscriptions = new System.Reactive.Disposables.CompositeDisposable();

        [Import]
        public IFeatureAvailabilityService FeatureAvailabilityService
        {
            get;
            set;
        }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        [Import]
        public ILivePatchService LivePatchService
        {
            get;
            set;
        }

        /// <summary>
        /// Imports every part exported under the "PublishPageItem" contract; recomposition is
        /// allowed, so the set can change after the first composition.
        /// </summary>
        [ImportMany("PublishPageItem", typeof(IPlatformItemViewModel), AllowRecomposition = true)]
        public ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> ItemImports
        {
            get { return itemImports; }
        }

        /// <summary>
        /// Read through the provider's current context on each access, not through the
        /// deploymentContext field.
        /// </summary>
        private IWelmelinProject Project
        {
            get { return DeploymentContextProvider.Context.Project; }
        }

        private IProjectMetadata ProjectMetadata
        {
            get { return DeploymentContextProvider.Context.ProjectMetadata; }
        }

        public bool IsLivePatchEnabled
        {
            get { return isLivePatchEnabled; }
            set
            {
                if (isLivePatchEnabled != value)
                {
                    isLivePatchEnabled = value;

                    RaisePropertyChanged(() => IsLivePatchEnabled);
                }
            }
        }

        public bool IsLivePatchFeatureSupported
        {
            get
            {
                return this.LivePatchService.IsLivePatchSupported;
            }
        }

        /// <summary>
        /// True only when custom configurations exist and at least two of them resolve to the same
        /// application identifier; for example, configurations A and B both yielding identifier X
        /// form a group of 2, giving true, while three distinct identifiers give false.
        /// </summary>
        public bool UsesSameApplicationIdentifier
        {
            get
            {
                if (ProjectMetadata.HasCustomConfigurations())
                {
                    return ProjectMetadata
                        .Configurations
                        .GroupBy(configuration => ProjectMetadata.GetApplicationIdentifier(configuration))
                        .Any(group => group.Count() > 1);
                }

                return false;
            }
        }

        public string ConfigurationHelpPageKey
        {
            get { return "PublishWizardPage"; }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Registers the callback that supplies the deployment context, which the live-patch
            // logic needs.
            DeploymentContextProvider.SubscribeForContextRegistered(OnContextRegistered);

            var itemsToImport = this.GetItemsToImport();
            // Where is deferred, so IsFeatureEnabled runs for each import only when LoadItemsAsync
            // enumerates the sequence.
            var enabledImports = itemsToImport
                .Where(itemImport => this.IsFeatureEnabled(itemImport.Metadata.FeatureIdentifier));

            // Items load as a busy action, and this method does not wait for the load to finish.
            this.ExecuteBusyActionAsync(() => this.LoadItemsAsync(enabledImports));
        }

        /// <summary>
        /// Marks navigation as pending, persists the live-patch choice, and then clears the pending
        /// state on the captured context; it navigates only on success and logs on fault, so a
        /// cancelled task does neither.
        /// </summary>
        protected override void OnNavigationRequested()
        {
            this.IsPendingNavigation = true;
            this.OnStateChanged();
            // The continuation runs on the current synchronization context so that state
            // notifications and navigation happen on the caller's thread.
            this.UpdateLivePatchState().ContinueWith(
                delegate(Task task)
                {
                    this.IsPendingNavigation = false;
                    this.OnStateChanged();

                    if (task.HasCompletedSuccessfully())
                    {
                        this.NavigateToNextPage(this.SelectedItem.NextPageIdentifier);
                    }
                    else if (task.IsFaulted)
                    {
                        this.Logger.LogException(task.Exception);
                    }
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// When the selected item has advanced configuration enabled, its advanced page replaces
        /// the target, and the item's normal next page is passed as the second argument.
        /// </summary>
        private void NavigateToNextPage(string nextPageIdentifier)
        {
            if (this.SelectedItem.AdvancedConfigurationEnabled)
            {
                nextPageIdentifier = this.SelectedItem.AdvancedConfigurationPageIdentifier;
            }

            this.RaiseNavigationRequested(nextPageIdentifier, this.SelectedItem.NextPageIdentifier);
        }

        private void AddEventSubscription(IDisposable eventSubscription)
        {
            this.eventSubscriptions.Add(eventSubscription);
        }

        private void OnContextRegistered(IDeploymentContext context)
        {
            this.deploymentContext = context;
            // The handler disposes every stored subscription once the context is disposed, and it
            // is attached through EventHelper.HandleOnce using add and remove delegates.
            EventHandler handler = delegate { this.eventSubscriptions.Dispose(); };
            EventHelper.HandleOnce(handler, h => this.deploymentContext.Disposing += h, h => this.deploymentContext.Disposing -= h);

            IDisposable eventSubscription = Observable
               .FromEventPattern(h => this.deploymentContext.ConfigurationChanged += h, h => this.deploymentContext.ConfigurationChanged -= h)
               .Subscribe(eventPattern => this.OnContextConfigurationChanged());

            AddEventSubscription(eventSubscription);

            // Loads the initial flag for the new context; the returned task is not awaited.
            this.RefreshLivePatchEnabledAsync();
        }

        private void OnContextConfigurationChanged()
        {
            this.RefreshLivePatchEnabledAsync();
        }

        /// <summary>
        /// Reads the flag for the "Release" configuration, or the default one; the setter raises a
        /// change notification only if the value differs.
        /// </summary>
        private async Task RefreshLivePatchEnabledAsync()
        {
            var configuration = this.deploymentContext.GetConfigurationOrDefault("Release");
            this.IsLivePatchEnabled = await this.LivePatchService.IsLivePatchEnabledAsync(this.Project, configuration);
        }

        /// <summary>
        /// Reads the backing field directly and returns the service task that enables or disables
        /// live patch, which OnNavigationRequested continues on.
        /// </summary>
        private Task UpdateLivePatchState()
        {
            var configuration = this.deploymentContext.GetConfigurationOrDefault("Release");

            if (this.isLivePatchEnabled)
            {
                return this.LivePatchService.EnableLivePatchAsync(this.Project, configuration);
            }
            else
            {
                return this.LivePatchService.DisableLivePatchAsync(this.Project, configuration);
            }
        }

        /// <summary>
        /// A null or empty identifier means the item is not feature-gated and returns true without
        /// calling the service; any other identifier is checked as a tenant feature under "tap".
        /// </summary>
        private bool IsFeatureEnabled(string featureIdentifier)
        {
            return string.IsNullOrEmpty(featureIdentifier) || this.FeatureAvailabilityService.IsTenantFeatureAvailable("tap", featureIdentifier);
        }
    }
}
