/*
 * Base view model for a tab of packages of type T. Subclasses supply fetching, installing,
 * filtering and ordering, and this class runs those steps under the busy indicator and records
 * load and install failures in bindable flags. Once MEF imports are satisfied, initialization
 * loads the packages, lets the subclass select the installed ones, clears IsInitialLoad and
 * completes a task that SelectItemAsync waits on. Items is recomputed through ItemsFilter and
 * Prioritize on every read, so a filter change only raises a notification and reselects the first
 * visible item.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.ComponentModel;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.Data;

    public abstract class PackagesViewModelBase<T> : ItemSelectionViewModelBase<T>, IPackagesTabViewModel, IPartImportsSatisfiedNotification
        where T : class, IIdentifiable
    {
        protected const string FilterSeparator = " ";
        protected const string LoadingPackagesLabel = "Loading packages...";

        private const string InstallPackagesLabel = "Installing package...";

        /// <summary>
        /// Completed at the end of initialization; SelectItemAsync awaits it so a lookup by name
        /// runs only after the packages have been loaded.
        /// </summary>
        private readonly TaskCompletionSource initializationTsc;

        /// <summary>
        /// True from construction until the first InitializeCoreAsync call finishes.
        /// </summary>
        private bool isInitialLoad;

        private bool packageUpdateFailed;

        private bool packageLoadFailed;

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        public DelegateCommand ReloadPackagesCommand { get; private set; }

        public DelegateCommand InstallPackageCommand { get; private set; }

        public bool IsInitialLoad
        {
            get
            {
                return this.isInitialLoad;
            }

            private set
            {
                if (this.isInitialLoad != value)
                {
                    this.isInitialLoad = value;
                    this.RaisePropertyChanged(() => this.IsInitialLoad);
                }
            }
        }

        public bool PackageUpdateFailed
        {
            get
            {
                return this.packageUpdateFailed;
            }

            protected set
            {
                if (this.packageUpdateFailed != value)
                {
                    this.packageUpdateFailed = value;
                    this.RaisePropertyChanged(() => this.PackageUpdateFailed);
                }
            }
        }

        public bool PackagesLoadFailed
        {
            get
            {
                return this.packageLoadFailed;
            }

            private set
            {
                if (this.packageLoadFailed != value)
                {
                    this.packageLoadFailed = value;
                    this.RaisePropertyChanged(() => this.PackagesLoadFailed);
                }
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "We need to have this hiding.")]
        public override IEnumerable Items
        {
            // Evaluated on each read: only items of type T that pass ItemsFilter, then reordered
            // by Prioritize, whose default keeps the filtered order.
            get { return this.Prioritize(base.Items.OfType<T>().Where(this.ItemsFilter)); }
        }

        protected IEnumerable<string> SearchWords { get; set; }

        protected abstract string PackageType { get; }

        protected virtual string ConfirmationMessage => string.Empty;

        public PackagesViewModelBase()
        {
            this.initializationTsc = new TaskCompletionSource();

            this.ReloadPackagesCommand = new DelegateCommand(() => this.ReloadPackagesAsync());
            // Availability comes from the subclass's CanExecuteInstallPackage and is re-queried in
            // OnSelectedItemChanged and OnIsBusyChanged.
            this.InstallPackageCommand = new DelegateCommand(() => this.InstallSelectedPackageAsync(), this.CanExecuteInstallPackage);
            this.SearchWords = Enumerable.Empty<string>();
            // Set through the property rather than the field so listeners are notified; the field
            // starts false, so the setter sees a change.
            this.IsInitialLoad = true;
        }

        public virtual void OnImportsSatisfied()
        {
            // Initialization starts here, after MEF has set Logger and the other imports that load
            // and install failures are reported through; the task is not awaited.
            this.InitializeAsync();
        }

        public virtual void ApplyItemsFilter(string filter)
        {
            if (!string.IsNullOrEmpty(filter))
            {
                // For example "json  http" gives the words "json" and "http", because the empty
                // entry between the two spaces is dropped; a filter of only spaces gives no words
                // at all.
                this.SearchWords = filter.Split(new[] { FilterSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
                this.UpdateItems();
            }
            else
            {
                this.ClearItemsFilter();
            }
        }

        public void ClearItemsFilter()
        {
            this.SearchWords = Enumerable.Empty<string>();

            this.UpdateItems();
        }

        public async Task SelectItemAsync(string itemName)
        {
            await this.initializationTsc.Task;

            // Looks in ProtectedItems rather than the filtered Items, and an unknown name leaves
            // the current selection unchanged.
            var itemForSelection = this.ProtectedItems.FirstOrDefault(item => item.Identifier == itemName);
            if (itemForSelection != null)
            {
                this.SelectedItem = itemForSelection;
            }
        }

        protected abstract bool CanExecuteInstallPackage();

        protected void UpdateItems()
        {
            // The notification comes first so bound views re-enumerate with the new filter; the
            // first visible item is then selected, or null if nothing matches.
            this.RaisePropertyChanged(() => this.Items);
            this.SelectedItem = this.Items.OfType<T>().FirstOrDefault();
        }

        private async Task ReloadPackagesAsync()
        {
            await this.ExecuteBusyActionAsync(this.LoadPackagesAsync, LoadingPackagesLabel);
        }

        private async Task InitializeAsync()
        {
            await this.ExecuteBusyActionAsync(
                async () =>
                {
                    await this.InitializeCoreAsync();
                    // The flag is cleared and the completion source signaled only after
                    // InitializeCoreAsync has finished.
                    this.IsInitialLoad = false;

                    this.initializationTsc.SetResult();
                },
                LoadingPackagesLabel);
        }

        protected virtual async Task InitializeCoreAsync()
        {
            // Loading comes first so that SelectInstalledPackagesAsync has items to select from.
            await this.LoadPackagesAsync();
            await this.SelectInstalledPackagesAsync();
        }

        private async Task LoadPackagesAsync()
        {
            try
            {
                // Reset before each attempt so a successful reload clears an earlier failure;
                // errors are logged and flagged instead of rethrown, so initialization still goes
                // on to select installed packages.
                this.PackagesLoadFailed = false;
                var packages = await this.GetPackagesAsync();
                this.LoadItems(packages);
            }
            catch (System.Exception ex)
            {
                this.Logger.LogException(ex.Message);
                this.PackagesLoadFailed = true;
            }
        }

        protected abstract Task<IEnumerable<T>> GetPackagesAsync();

        protected abstract Task SelectInstalledPackagesAsync();

        private async Task InstallSelectedPackageAsync()
        {
            // Subclasses can veto the install here; the default always allows it.
            var canInstallPackage = await this.CanInstallPackageAsync();

            if (canInstallPackage)
            {
                try
                {
                    // For example a PackageType of "Plugin" is tracked as "InstallPlugin"; the
                    // analytics call is not awaited.
                    var installActionLabel = "Install" + this.PackageType;
                    this.AnalyticsService.TrackFeatureUsageAsync("PackageManagement", installActionLabel);
                    await this.ExecuteBusyActionAsync(
                        async () =>
                        {
                            // Cleared before each attempt; OnPackageInstalled runs only if
                            // InstallPackageAsync completes without throwing.
                            this.PackageUpdateFailed = false;
                            await this.InstallPackageAsync(this.SelectedItem);
                            this.OnPackageInstalled(this.SelectedItem);
                        },
                        InstallPackagesLabel);
                }
                catch (System.Exception ex)
                {
                    this.Logger.LogException(ex.Message);
                    this.PackageUpdateFailed = true;
                }
            }
        }

        protected virtual Task<bool> CanInstallPackageAsync()
        {
            return Task.FromResult(true);
        }

        protected abstract Task InstallPackageAsync(T package);

        protected override void OnSelectedItemChanged(System.EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            // The selection feeds into whether installing is possible, so the command's state is
            // refreshed.
            this.InstallPackageCommand.RaiseCanExecuteChanged();
        }

        protected override void OnIsBusyChanged()
        {
            // Busy state also affects availability, for example through HasSelectedItemAndLoaded.
            this.InstallPackageCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// Called once per item when Items is read; SearchWords holds the current filter words.
        /// </summary>
        protected abstract bool ItemsFilter(T package);

        protected bool HasSelectedItemAndLoaded()
        {
            // True only when an item is selected and no busy action is running.
            return this.SelectedItem != null && !this.IsBusy;
        }

        protected virtual void OnPackageInstalled(T package)
        {
            // intentionally left blank
        }

        /// <summary>
        /// Reordering hook applied after filtering; by default the sequence is returned unchanged.
        /// </summary>
        protected virtual IEnumerable Prioritize(IEnumerable<T> items)
        {
            return items;
        }
    }
}
