/*
 * Runs a wizard page where the user picks a plugin integration item and moves on with that item's
 * project key. MEF first fills the subclass's imports; OnImportsSatisfied then copies
 * CanAutoConfigure from the plugin service and wraps each imported item view model in an adapter
 * inside the ordered Items collection. An aggregator merges the adapters' busy state and mirrors
 * it onto the page, and any adapter property change re-evaluates NavigateToCommand. Running the
 * command fetches the project key, reports known service errors, optionally auto-configures the
 * plugin, and raises NavigationRequested with the next page.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.Collections;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.Extensions;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Client.UI.Wizard;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.Data.TapService;
    using Telerik.BlackDragon.Common.Helpers;

    public abstract class PluginIntegrationProjectPageViewModelBase : BusyViewModel, IPartImportsSatisfiedNotification, INavigationEventSource
    {
        /// <summary>
        /// This error code on an AnalyticsException selects the license message instead of the
        /// generic error.
        /// </summary>
        private const string AnalyticsInsufficientLicenseErrorCode = "InsufficientLicense_CannotCreateProduct";

        private readonly BusyViewModelsAggregator busyViewModelsAggregator;
        private PluginIntegrationItemViewModelAdapter selectedItem;
        
        /// <summary>
        /// In the AppFeedback subclass, ViewModels returns this field, so MEF's imports land here.
        /// </summary>
        protected readonly RecomposableCollection<Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>> items;

        private bool canAutoConfigure;

        private EventHandler<NavigationEventArgs> navigationRequested;
        private bool? dialogResultOnClose;

        protected abstract ICollection<Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>> ViewModels { get; }

        protected abstract ITapApplicationTypeService ApplicationsService { get; set; }

        protected abstract IPluginIntegrationService PluginIntegrationService { get; set; }

        /// <summary>
        /// The explicit accessors keep the handler chain in a field so that RaiseNavigationRequest
        /// can pass it to EventHelper.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigationRequested
        {
            add
            {
                this.navigationRequested = (EventHandler<NavigationEventArgs>)Delegate.Combine(this.navigationRequested, value);
            }

            remove
            {
                this.navigationRequested = (EventHandler<NavigationEventArgs>)Delegate.Remove(this.navigationRequested, value);
            }
        }

        public OrderedObservableCollection<PluginIntegrationItemViewModelAdapter> Items { get; private set; }

        public DelegateCommand NavigateToCommand { get; private set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public PluginIntegrationItemViewModelAdapter SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    this.RaisePropertyChanged("SelectedItem");

                    // A new selection can change whether navigation is allowed, so the command's
                    // can-execute state is queried again.
                    this.InvalidateCommandCanExecute();
                }
            }
        }

        public bool CanAutoConfigure
        {
            get 
            { 
                return this.canAutoConfigure; 
            }

            set
            {
                if (this.canAutoConfigure != value)
                {
                    this.canAutoConfigure = value;
                    this.RaisePropertyChanged("CanAutoConfigure");
                }
            }
        }

        public bool? DialogResultOnClose
        {
            get
            {
                return this.dialogResultOnClose;
            }

            set
            {
                if (this.dialogResultOnClose != value)
                {
                    this.dialogResultOnClose = value;
                    this.RaisePropertyChanged("DialogResultOnClose");
                }
            }
        }

        public PluginIntegrationProjectPageViewModelBase()
        {
            ImportComparer<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata> importComparer =
                new ImportComparer<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>();
            this.items = new RecomposableCollection<Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>>(importComparer);

            AdaptingOrderer<PluginIntegrationItemViewModelAdapter, IPageItemViewModelMetadata> orderer = new AdaptingOrderer<PluginIntegrationItemViewModelAdapter, IPageItemViewModelMetadata>(x => x.Metadata);
            // Items are ordered by each adapter's metadata, which the Metadata selector supplies.
            this.Items = new OrderedObservableCollection<PluginIntegrationItemViewModelAdapter>(orderer);

            this.busyViewModelsAggregator = new BusyViewModelsAggregator();
            // Every busy change in the aggregator is copied onto this page's BusyContent and
            // IsBusy.
            this.busyViewModelsAggregator.PropertyChanged += this.OnBusyViewModelsAggregatorPropertyChanged;

            // OnNavigationRequested relies on this predicate, because it reads
            // SelectedItem.PageItemViewModel without checking for null.
            this.NavigateToCommand = new DelegateCommand(() => this.OnNavigationRequested(), this.CanNavigateTo);
        }

        public void OnImportsSatisfied()
        {
            // This is called before LoadItems so the collection handles its imports before they
            // are read through ViewModels.
            this.items.OnImportsSatisfied();

            // The value is read only once here, so a later change in the service is not reflected
            // unless the property is set again.
            this.CanAutoConfigure = this.PluginIntegrationService.CanAutoConfigure;

            this.LoadItems(this.ViewModels);
        }

        public void Refresh()
        {
            // The returned task is not awaited, so Refresh returns before the list has been
            // reloaded.
            this.ApplicationsService.RefreshApplicationsAsync();
        }

        protected void LoadItems(IEnumerable<Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>> viewModels)
        {
            foreach (var item in viewModels)
            {
                var adapter = new PluginIntegrationItemViewModelAdapter(item);

                // Only adapters that Items does not already report as contained are added. Calling
                // this again with the same imports therefore skips those already present, to the
                // extent that adapter equality matches them.
                if (!this.Items.Contains(adapter))
                {
                    this.Items.Add(adapter);
                    // The adapter is registered with the aggregator so its busy state counts
                    // toward the page's IsBusy.
                    this.busyViewModelsAggregator.AddBusyViewModel(adapter);

                    this.SubscribeForPropertyChangedEvents(adapter);
                }
            }
        }

        private async Task OnNavigationRequested()
        {
            var pageItem = this.SelectedItem.PageItemViewModel;

            string projectKey;
            try
            {
                // Any exception type other than the three caught below is not handled here and
                // faults the returned task.
                projectKey = await pageItem.GetProjectKeyAsync();
            }
            catch (AppFeedbackException ex)
            {
                this.ShowProjectCreateErrorMessage(ex.Message);

                return;
            }
            catch (AnalyticsException ex)
            {
                // For example, an AnalyticsException with ErrorCode
                // InsufficientLicense_CannotCreateProduct shows the license message with the
                // account link. Any other code is logged and shown as an unexpected error.
                if (ex.ErrorCode == AnalyticsInsufficientLicenseErrorCode)
                {
                    this.ShowProjectCreateErrorMessage(Properties.Resources.AnalyticsInsufficientLicenseMessage);
                }
                else 
                {
                    this.LogExceptionAndDisplayErrorMessage(ex);
                }

                return;
            }
            catch (TapServiceException ex)
            {
                this.LogExceptionAndDisplayErrorMessage(ex);

                return;
            }

            // With auto-configuration, the plugin variables are set from the service's defaults
            // and the wizard jumps to the variables page with setDefault true. Otherwise the
            // wizard goes to the item's own NextPageIdentifier.
            if (this.CanAutoConfigure)
            {
                await this.AutoConfigurePluginAsync(projectKey);
                
                this.RaiseNavigationRequest("PluginIntegrationConfigureVariablesPage", projectKey, true);

                return; 
            }

            this.RaiseNavigationRequest(pageItem.NextPageIdentifier, projectKey);
        }

        private async Task AutoConfigurePluginAsync(string projectKey)
        {
            // The defaults are fetched for the chosen project key, and Configure applies them only
            // after that fetch completes.
            var variables = await this.PluginIntegrationService.GetDefaultVariablesAsync(projectKey);
            this.PluginIntegrationService.Configure(variables);
        }

        private void ShowProjectCreateErrorMessage(string errorMessage)
        {
            // The tenant's platform account address is passed to the message as its third
            // argument, alongside the error text.
            var accountUrl = this.AuthenticationService.GetTenant().GetPlatformAccountUri().ToString();
            this.MessageDisplayService.ShowErrorMessage(errorMessage, Telerik.BlackDragon.Client.Properties.Resources.UnexpectedError, accountUrl);
        }

        private void LogExceptionAndDisplayErrorMessage(Exception ex)
        {
            this.Logger.LogException(ex);
            this.MessageDisplayService.ShowErrorMessage(Telerik.BlackDragon.Client.Properties.Resources.UnexpectedErrorMessage, Telerik.BlackDragon.Client.Properties.Resources.UnexpectedError);
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "The ViewModelAdapter provides its own IDisposable implementation")]
        private void SubscribeForPropertyChangedEvents(PluginIntegrationItemViewModelAdapter viewModelAdapter)
        {
            viewModelAdapter.PropertyChanged -= (sender, args) => this.InvalidateCommandCanExecute();
            // Any property change on an adapter, such as its item's readiness, re-evaluates
            // NavigateToCommand.
            viewModelAdapter.PropertyChanged += (sender, args) => this.InvalidateCommandCanExecute();
        }

        private void OnBusyViewModelsAggregatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.BusyContent = this.busyViewModelsAggregator.BusyContent;
            this.IsBusy = this.busyViewModelsAggregator.IsBusy;
        }

        private void InvalidateCommandCanExecute()
        {
            this.NavigateToCommand.RaiseCanExecuteChanged();
        }

        private bool CanNavigateTo()
        {
            // Navigation needs a selected adapter whose item view model exists and reports
            // IsReadyToSubmit.
            return this.SelectedItem != null &&
                this.SelectedItem.PageItemViewModel != null &&
                this.SelectedItem.PageItemViewModel.IsReadyToSubmit;
        }

        private void RaiseNavigationRequest(string pageIdentifier, string projectKey, bool setDefault = false)
        {
            // The NavigationEventArgs is built through a factory that is passed to EventHelper
            // along with the current handler chain.
            EventHelper.RaiseEvent(
                this,
                this.navigationRequested,
                () => new NavigationEventArgs(pageIdentifier, projectKey, setDefault));
        }
    }
}
