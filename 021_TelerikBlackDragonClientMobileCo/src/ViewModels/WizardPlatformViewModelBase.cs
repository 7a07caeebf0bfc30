/*
 * Base view model for wizard pages that list platform items. It collects MEF-imported item parts,
 * keeps those the interaction context supports, and wraps each with its feature status and
 * placeholder text in an adapter. The adapters sit in a collection ordered by their metadata.
 * Selecting an item, or any property change on an adapter, goes through OnStateChanged, which
 * re-evaluates the navigate command. Running that command raises NavigationRequested with the next
 * page identifier, and derived pages can attach request data.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Client.Documentation;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.Wizard;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Client.ComponentModel;
    using Telerik.BlackDragon.Client.Mobile.Deployment;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Collections;
    using Telerik.BlackDragon.Client;
    using Telerik.BlackDragon.Client.UI.Extensions;
    using Telerik.BlackDragon.Client.Project;

    public class WizardPlatformViewModelBase : BusyViewModel, IPartImportsSatisfiedNotification, INavigationEventSource
    {
        private PlatformItemViewModelAdapter selectedItem;

        /// <summary>
        /// Derived classes expose this same instance through their ImportMany properties, so MEF
        /// fills it.
        /// </summary>
        protected readonly RecomposableCollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> itemImports;
        protected readonly DelegateCommand navigateToCommand;
        /// <summary>
        /// Raised only through RaiseNavigationRequested, which gives a target page and an optional
        /// payload.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigationRequested;

        [Import]
        public IInteractionContext InteractionContext { get; set; }

        [Import]
        public IDocumentationLinksService DocumentationLinksService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider { get; set; }

        /// <summary>
        /// The orderer built in the constructor sorts adapters by their
        /// IPlatformItemViewModelMetadata.
        /// </summary>
        public OrderedObservableCollection<PlatformItemViewModelAdapter> Items { get; private set; }

        public virtual DelegateCommand NavigateToCommand
        {
            get { return this.navigateToCommand; }
        }

        public PlatformItemViewModelAdapter SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    // OnStateChanged runs before the SelectedItem notification, so the command
                    // state and derived flags are already current when bindings see the new
                    // selection.
                    OnStateChanged();
                    this.RaisePropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// CanNavigateTo reads this flag, but setting it does not refresh the command. Callers must
        /// call OnStateChanged or RaiseCanExecuteChanged afterwards.
        /// </summary>
        protected bool IsPendingNavigation { get; set; }

        public WizardPlatformViewModelBase()
        {
            var comparer = new ImportComparer<IPlatformItemViewModel>();
            this.itemImports = new RecomposableCollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>>(comparer);

            var orderer = new AdaptingOrderer<PlatformItemViewModelAdapter, IPlatformItemViewModelMetadata>(x => x.Metadata);
            this.Items = new OrderedObservableCollection<PlatformItemViewModelAdapter>(orderer);
            // Execute and CanExecute route to virtual methods, so derived wizards can change both
            // what navigation does and when it is allowed.
            this.navigateToCommand = new DelegateCommand(OnNavigationRequested, CanNavigateTo);
        }

        public virtual void OnImportsSatisfied()
        {
            this.itemImports.OnImportsSatisfied();
        }

        protected async Task LoadItemsAsync(IEnumerable<Lazy<IPlatformItemViewModel, IPlatformItemViewModelMetadata>> viewModels)
        {
            // The account URI is read once and shared by all adapters built below.
            var accountUri = this.AuthenticationService.GetTenant().GetAccountUri();

            // Items are handled one at a time, and each status is awaited before the next begins,
            // so Items grows step by step.
            foreach (var viewModel in viewModels)
            {
                var featureStatus = await this.GetFeatureStatusSafe(viewModel.Value);
                var placeholders = GetPlaceholders(viewModel.Metadata);
                var viewModelAdapter = new PlatformItemViewModelAdapter(this.InteractionContext, this.DocumentationLinksService, viewModel, featureStatus, placeholders, accountUri);

                // Duplicates, as judged by the adapter's equality, are skipped and not subscribed
                // again, so loading the same imports twice does not add entries twice.
                if (!this.Items.Contains(viewModelAdapter))
                {
                    this.Items.Add(viewModelAdapter);
                    this.SubscribeForPropertyChangedEvents(viewModelAdapter);
                }
            }
        }

        private IDictionary<string, string> GetPlaceholders(IPlatformItemViewModelMetadata metadata)
        {
            var placeholders = new Dictionary<string, string>();
            var devicePlatform = metadata.DevicePlatform;
            var context = this.DeploymentContextProvider.Context;
            var framework = context.ProjectMetadata.GetFramework();
            var infos = AppInfoViewModel.Create(devicePlatform, framework);

            foreach (var info in infos)
            {
                // Each category gives four keys: a CategoryType of X yields X.ShortTitle,
                // X.LongTitle, X.ShortSuffix and X.LongSuffix.
                var shortTitleKey = string.Format("{0}.ShortTitle", info.CategoryType);
                var longTitleKey = string.Format("{0}.LongTitle", info.CategoryType);
                var shortSuffixKey = string.Format("{0}.ShortSuffix", info.CategoryType);
                var longSuffixKey = string.Format("{0}.LongSuffix", info.CategoryType);

                // Dictionary.Add throws ArgumentException if two infos share a CategoryType.
                placeholders.Add(shortTitleKey, info.ShortTitle);
                placeholders.Add(longTitleKey, info.LongTitle);
                placeholders.Add(shortSuffixKey, info.ShortSuffix);
                placeholders.Add(longSuffixKey, info.LongSuffix);
            }

            return placeholders;
        }

        private async Task<FeatureStatus> GetFeatureStatusSafe(IPlatformItemViewModel viewModel)
        {
            try
            {
                return await viewModel.GetStatusAsync();
            }
            catch (Exception ex)
            {
                // A failure is logged and treated as Available, so one failing status query
                // neither stops the loading loop nor hides the item.
                this.Logger.LogException(ex);
                return FeatureStatus.Available;
            }
        }

        protected IEnumerable<Lazy<IPlatformItemViewModel, IPlatformItemViewModelMetadata>> GetItemsToImport()
        {
            // The query is lazy and is evaluated only when enumerated. Unsupported imports are
            // dropped, and the rest are re-wrapped with a typed metadata view.
            return this.itemImports
                .Where(itemImport => this.InteractionContext.IsSupported(itemImport.Metadata))
                .Select(itemImport => itemImport.ToMetadataView<IPlatformItemViewModel, IPlatformItemViewModelMetadata>());
        }

        private void SubscribeForPropertyChangedEvents(PlatformItemViewModelAdapter viewModel)
        {
            // Removing the handler before adding it keeps exactly one subscription, even if the
            // same adapter passes through here twice.
            viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to any property of any adapter, not only the selected one, triggers
            // re-evaluation.
            OnStateChanged();
        }

        protected virtual void OnStateChanged()
        {
            this.NavigateToCommand.RaiseCanExecuteChanged();
        }

        protected virtual void OnNavigationRequested()
        {
            RaiseNavigationRequested(this.SelectedItem.NextPageIdentifier);
        }

        protected void RaiseNavigationRequested(string nextPage = null, object data = null)
        {
            // The local copy keeps an unsubscribe between the null check and the call from nulling
            // the handler.
            var handler = this.NavigationRequested;
            if (handler != null)
            {
                // An explicit nextPage takes precedence. Otherwise the selected item's
                // NextPageIdentifier is used, which needs SelectedItem to be non-null.
                handler(this, new NavigationEventArgs(nextPage ?? this.SelectedItem.NextPageIdentifier, data));
            }
        }

        protected virtual bool CanNavigateTo()
        {
            // The order matters: the null checks on SelectedItem and PlatformStateViewModel come
            // first, so the members read after them are never null when accessed.
            return this.SelectedItem != null &&
                !string.IsNullOrEmpty(this.SelectedItem.NextPageIdentifier) &&
                !this.IsPendingNavigation &&
                this.SelectedItem.IsAvailable &&
                this.SelectedItem.PlatformStateViewModel != null &&
                this.SelectedItem.PlatformStateViewModel.IsPlatformActivated &&
                this.SelectedItem.PlatformStateViewModel.IsSupportedByFramework;
        }
    }
}
