/*
 * Shows an npm package list that pages its rows on demand: the packages already installed come
 * first, followed by search results from the npm query service. MEF fills the imported services
 * and then calls OnImportsSatisfied, which builds the virtual collection view and starts the first
 * count. After that, each ItemsLoading request adds one page to the view. Install and uninstall
 * edit the project's package.json model through the package.json service and save it. They also
 * add or remove the matching TypeScript definitions as a dev dependency. The isInitialized flag
 * and searchWord are shared by the load, reload and filter paths.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.PackageManagement;
    using Telerik.BlackDragon.Common.Tasks;
    using Telerik.Windows.Data;

    public abstract class NpmPackagesTabViewModelBase : ItemSelectionViewModelBase<NpmPackageExtendedViewModel>, IPackagesTabViewModel, IPartImportsSatisfiedNotification
    {
        private const string LoadingPackagesLabel = "Loading packages...";
        private const string InstallPackagesLabel = "Installing package...";
        private const string UninstallPackagesLabel = "Uninstalling package...";
        /// <summary>
        /// Holds the installed package rows from the last initialization. The list is cleared and
        /// refilled in place, and ItemsLoading places these rows at the start of the view before
        /// any search results.
        /// </summary>
        private readonly IList<NpmPackageExtendedViewModel> installedPackages = new List<NpmPackageExtendedViewModel>();
        private bool isInitialLoad;
        private bool packageUpdateFailed;
        private bool packageLoadFailed;
        private VirtualQueryableCollectionView virtualQueryableCollectionView;
        private string packageJsonErrorMessage;
        /// <summary>
        /// Set to true only at the end of a successful InitializeItemsAsync. While it is false, the
        /// next ItemsLoading first runs initialization and then selects the first row.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Stored trimmed and never null, so ApplyItemsFilter can compare it as is. The same value
        /// is passed to both the total count query and the page query.
        /// </summary>
        private string searchWord = string.Empty;
        private bool shouldInstallTypeScriptDefinitions;
        private bool hasTypeScriptDefinitions;

        protected abstract IWelmelinProject ProjectNode { get; }

        [Import]
        public INpmPackageExtendedViewModelProvider NpmPackagesViewModelProvider { get; set; }

        [Import]
        public INpmQueryService NpmQueryService { get; set; }

        [Import]
        public IPackageJsonService PackageJsonService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        public DelegateCommand ReloadPackagesCommand { get; private set; }

        public DelegateCommand UninstallPackageCommand { get; private set; }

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

            private set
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

        public override IEnumerable Items
        {
            get
            {
                return this.virtualQueryableCollectionView;
            }
        }

        public string PackageJsonErrorMessage
        {
            get
            {
                return this.packageJsonErrorMessage;
            }

            set
            {
                if (this.packageJsonErrorMessage != value)
                {
                    this.packageJsonErrorMessage = value;
                    this.RaisePropertyChanged(() => this.PackageJsonErrorMessage);
                }
            }
        }

        public bool HasTypeScriptDefinitions
        {
            get
            {
                return this.hasTypeScriptDefinitions;
            }

            set
            {
                if (this.hasTypeScriptDefinitions != value)
                {
                    this.hasTypeScriptDefinitions = value;
                    this.RaisePropertyChanged(() => this.HasTypeScriptDefinitions);
                }
            }
        }

        public bool ShouldInstallTypeScriptDefinitions
        {
            get
            {
                return this.shouldInstallTypeScriptDefinitions;
            }

            set
            {
                if (this.shouldInstallTypeScriptDefinitions != value)
                {
                    this.shouldInstallTypeScriptDefinitions = value;
                    this.RaisePropertyChanged(() => this.ShouldInstallTypeScriptDefinitions);
                }
            }
        }

        protected string PackageType
        {
            get { return "NPM"; }
        }

        /// <summary>
        /// Both install and uninstall use the same predicate, which needs a selected item and
        /// IsBusy being false. For this reason OnSelectedItemChanged and OnIsBusyChanged raise
        /// CanExecuteChanged on both commands.
        /// </summary>
        public NpmPackagesTabViewModelBase()
        {
            this.ReloadPackagesCommand = new DelegateCommand(() => this.ReloadPackages());
            this.UninstallPackageCommand = new DelegateCommand(() => this.UninstallSelectedPackageAsync(), this.CanExecuteInstallPackage);
            this.InstallPackageCommand = new DelegateCommand(() => this.InstallSelectedPackageAsync(), this.CanExecuteInstallPackage);

            this.searchWord = string.Empty;
            this.IsInitialLoad = true;
        }

        public void OnImportsSatisfied()
        {
            // The view is built here and not in the constructor, because its ItemsLoading handler
            // calls the imported services. With a LoadSize of 20, ItemsLoading asks for pages of
            // about twenty rows.
            this.virtualQueryableCollectionView = new VirtualQueryableCollectionView(new List<NpmPackageExtendedViewModel>()) { LoadSize = 20 };

            this.virtualQueryableCollectionView.ItemsLoading += this.ItemsLoading;

            // The returned task is not awaited. Failures during this first initialization
            // do not pass through the ItemsLoading catch block, so the helper handles them and
            // sets PackagesLoadFailed.
            this.InitializeItemsOnImportAsync();
        }

        /// <summary>
        /// Also clears IsInitialLoad on failure, so the UI leaves its first-load state even when
        /// the count or the installed list could not be read.
        /// </summary>
        private async Task InitializeItemsOnImportAsync()
        {
            try
            {
                await this.InitializeItemsAsync();
            }
            catch (Exception exc)
            {
                this.Logger.LogException(exc.Message);
                this.PackagesLoadFailed = true;
                this.IsInitialLoad = false;
            }
        }

        /// <summary>
        /// Null and whitespace-padded input are normalised before the comparison. For example, the
        /// input " lodash " after a current word of "lodash" leads to no reload, while changing
        /// "lodash" to "" reloads the full list.
        /// </summary>
        public void ApplyItemsFilter(string filter)
        {
            filter = filter == null ? string.Empty : filter.Trim();

            if (!string.Equals(this.searchWord, filter))
            {
                this.searchWord = filter;
                ReloadPackages();
            }
        }

        public void ClearItemsFilter()
        {
            this.ApplyItemsFilter(string.Empty);
        }

        public Task SelectItemAsync(string itemName)
        {
            return TaskHelpers.Completed();
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            this.InstallPackageCommand.RaiseCanExecuteChanged();
            this.UninstallPackageCommand.RaiseCanExecuteChanged();

            // Reruns the TypeScript definitions lookup for the new selection. The returned task is
            // not awaited here.
            this.SetShouldInstallTypeScriptDefinitions();
        }

        protected override void OnIsBusyChanged()
        {
            this.InstallPackageCommand.RaiseCanExecuteChanged();
            this.UninstallPackageCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// Reads a fresh package.json model each time, so the message matches the file after a save
        /// rather than a cached state.
        /// </summary>
        protected async Task RefreshPackageJsonErrorMessageAsync()
        {
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);
            this.PackageJsonErrorMessage = packageJsonModel.ErrorMessage;
        }

        /// <summary>
        /// Runs in this order: read package.json, build the installed rows from it, count the
        /// remote matches for searchWord, then size the view.
        /// </summary>
        private async Task InitializeItemsAsync()
        {
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);
            this.PackageJsonErrorMessage = packageJsonModel.ErrorMessage;

            var installedPackages = await this.NpmPackagesViewModelProvider.GetInstalledNpmPackagesAsync(packageJsonModel);
            this.installedPackages.Clear();
            this.installedPackages.AddRange(installedPackages);

            var totalNumberOfPackages = await this.NpmQueryService.GetTotalNumberOfPackagesAsync(this.searchWord);
            // Every installed row takes a slot ahead of the remote results. For example, 1000
            // remote matches and 3 installed packages give a VirtualItemCount of 1003.
            this.virtualQueryableCollectionView.VirtualItemCount = totalNumberOfPackages + this.installedPackages.Count;

            this.isInitialized = true;
            this.IsInitialLoad = false;
        }

        /// <summary>
        /// Resets PackagesLoadFailed at the start of each page request, so a later successful page
        /// clears an earlier failure. Any exception is logged and leaves the page unloaded.
        /// </summary>
        private void ItemsLoading(object sender, VirtualQueryableCollectionViewItemsLoadingEventArgs e)
        {
            ExecuteBusyActionAsync(async () =>
                {
                    try
                    {
                        this.PackagesLoadFailed = false;
                        var shouldSetSelectedItem = false;

                        if (!this.isInitialized)
                        {
                            await this.InitializeItemsAsync();
                            shouldSetSelectedItem = true;
                        }

                        var packagesToLoad = new List<NpmPackageExtendedViewModel>();
                        var loadStartIndex = e.StartIndex;
                        // When the requested page starts inside the installed block, the rest of
                        // that block leads the page. Skip(Count - count) is equal to
                        // Skip(StartIndex), and loadStartIndex stays at StartIndex. For example,
                        // with 3 installed and StartIndex 0, all 3 installed rows are added first.
                        // With StartIndex 20, this branch is skipped and the remote query starts
                        // at 20.
                        if (e.StartIndex <= this.installedPackages.Count)
                        {
                            var count = this.installedPackages.Count - e.StartIndex;
                            packagesToLoad.AddRange(this.installedPackages.Skip(this.installedPackages.Count - count));
                            loadStartIndex = Math.Max(0, this.installedPackages.Count - count);
                        }

                        // Take all packages up to the installed packages count plus the requested item count to ensure lazy loading in any scenario.
                        var loadEndIndex = e.ItemCount + this.installedPackages.Count;

                        var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);
                        var packages = await this.NpmPackagesViewModelProvider.GetNpmPackagesAsync(this.searchWord, loadStartIndex, loadEndIndex, packageJsonModel);

                        // Drops null entries, and drops any package whose name package.json
                        // already lists as a dependency, from the remote results. The query is
                        // deferred, so Count and then AddRange each enumerate it.
                        var x = packages.Where(package => package != null && !packageJsonModel.Contents.Dependencies.ContainsKey(package.Name));

                        // Caps the remote part at the requested ItemCount. With 3 installed rows
                        // and ItemCount 20, the remote query covers indexes 0 to 23, and at most
                        // 20 filtered results follow the 3 installed rows, for 23 rows loaded at
                        // index 0.
                        if (x.Count() > e.ItemCount)
                        {
                            x = x.Take(e.ItemCount);
                        }


                        packagesToLoad.AddRange(x);

                        // Load all packages from the requested page that are not already loaded.
                        this.virtualQueryableCollectionView.Load(e.StartIndex, packagesToLoad);

                        if (shouldSetSelectedItem)
                        {
                            // Only after the first-time initialization inside this handler does
                            // the first loaded row become selected. This triggers the command
                            // refresh and the TypeScript lookup in OnSelectedItemChanged.
                            this.SelectedItem = this.Items.OfType<NpmPackageExtendedViewModel>().FirstOrDefault();
                        }
                    }
                    catch (Exception exc)
                    {
                        this.Logger.LogException(exc.Message);
                        this.PackagesLoadFailed = true;
                    }
                }, 
                LoadingPackagesLabel);
        }

        /// <summary>
        /// Setting VirtualItemCount to 0 empties the view before the new count is applied.
        /// isInitialized is false until InitializeItemsAsync finishes, so a page request that
        /// arrives in that window runs initialization itself. Rows are not selected again after a
        /// reload, because initialization here sets isInitialized before any ItemsLoading sees it.
        /// </summary>
        private void ReloadPackages()
        {
            ExecuteBusyActionAsync(async () =>
                {
                    this.isInitialized = false;
                    this.virtualQueryableCollectionView.VirtualItemCount = 0;
                    await this.InitializeItemsAsync();
                },
                LoadingPackagesLabel);
        }

        /// <summary>
        /// Adds the package at the version shown in its row. The definitions package is added at
        /// its LatestVersion as a dev dependency, but only when definitions exist and the user left
        /// ShouldInstallTypeScriptDefinitions set. All edits are written in a single SaveAsync
        /// call.
        /// </summary>
        private async Task InstallPackageAsync(NpmPackageExtendedViewModel package)
        {
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);
            packageJsonModel.AddDependency(package.Name, package.Version);

            var typeScriptPackageDefinitions = await package.GetTypeScriptDefinitionsAsync();

            if (typeScriptPackageDefinitions != null && this.ShouldInstallTypeScriptDefinitions)
            {
                packageJsonModel.AddDevDependency(typeScriptPackageDefinitions.Name, typeScriptPackageDefinitions.LatestVersion);
            }

            await packageJsonModel.SaveAsync();

            // Refresh error message as it possibly is changed after save.
            await this.RefreshPackageJsonErrorMessageAsync();
        }

        /// <summary>
        /// Removes the definitions dev dependency whenever definitions exist, whether or not they
        /// were chosen at install time, and then saves once.
        /// </summary>
        private async Task UninstallPackageAsync(NpmPackageExtendedViewModel package)
        {
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);
            packageJsonModel.RemoveDependency(package.Name);

            var typeScriptPackageDefinitions = await package.GetTypeScriptDefinitionsAsync();

            if (typeScriptPackageDefinitions != null)
            {
                packageJsonModel.RemoveDevDependency(typeScriptPackageDefinitions.Name);
            }

            await packageJsonModel.SaveAsync();
            // Refresh error message as it possibly is changed after save.
            await this.RefreshPackageJsonErrorMessageAsync();
        }

        /// <summary>
        /// Used as the can-execute check for both the install and uninstall commands.
        /// </summary>
        private bool CanExecuteInstallPackage()
        {
            return this.SelectedItem != null && !this.IsBusy;
        }

        /// <summary>
        /// Runs only after InstallPackageAsync completes without throwing, so IsInstalled changes
        /// only when the save succeeded.
        /// </summary>
        private void OnPackageInstalled(NpmPackageExtendedViewModel package)
        {
            package.IsInstalled = true;
        }

        private void OnPackageUninstalled(NpmPackageExtendedViewModel package)
        {
            package.IsInstalled = false;
        }

        /// <summary>
        /// Also refreshes PackageJsonErrorMessage. A valid package.json passes with no prompt. An
        /// invalid one needs the user to confirm with OK that the file will be overwritten, and
        /// Cancel returns false, which stops the operation.
        /// </summary>
        private async Task<bool> ValidateInstallation()
        {
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);
            this.PackageJsonErrorMessage = packageJsonModel.ErrorMessage;

            if (packageJsonModel.IsValid)
            {
                return true;
            }

            var result = await this.MessageDisplayService.ShowMessage(
                "Installing or uninstalling NPM packages will cause package.json to be overwritten.",
                "Overwrite package.json",
                MessageBoxButton.OKCancel,
                NotificationImage.Information);

            return result == MessageBoxResult.OK;
        }

        /// <summary>
        /// Validation runs before the busy action, so the confirmation prompt is shown first.
        /// Exceptions raised inside the busy action are caught here, logged, and reported through
        /// PackageUpdateFailed, which the action itself first resets to false.
        /// </summary>
        private async Task InstallSelectedPackageAsync()
        {
            var validInstallation = await this.ValidateInstallation();
            if (!validInstallation)
            {
                return;
            }

            try
            {
                // Records the feature name formed from "Install" and PackageType, which is
                // "InstallNPM".
                this.AnalyticsService.TrackFeatureUsageAsync("PackageManagement", "Install" + this.PackageType);
                await ExecuteBusyActionAsync(async () =>
                    {
                        this.PackageUpdateFailed = false;
                        await this.InstallPackageAsync(this.SelectedItem);
                        this.OnPackageInstalled(this.SelectedItem);
                    },
                    InstallPackagesLabel);
            }
            catch (Exception exc)
            {
                this.Logger.LogException(exc.Message);
                this.PackageUpdateFailed = true;
            }
        }

        /// <summary>
        /// Follows the same steps as InstallSelectedPackageAsync, with uninstall edits and
        /// IsInstalled set to false on success.
        /// </summary>
        private async Task UninstallSelectedPackageAsync()
        {
            var validInstallation = await this.ValidateInstallation();
            if (!validInstallation)
            {
                return;
            }

            try
            {
                this.AnalyticsService.TrackFeatureUsageAsync("PackageManagement", "Uninstall" + this.PackageType);
                await ExecuteBusyActionAsync(async () =>
                {
                    this.PackageUpdateFailed = false;
                    await this.UninstallPackageAsync(this.SelectedItem);
                    this.OnPackageUninstalled(this.SelectedItem);
                },
                UninstallPackagesLabel);
            }
            catch (Exception exc)
            {
                this.Logger.LogException(exc.Message);
                this.PackageUpdateFailed = true;
            }
        }

        /// <summary>
        /// Clears both flags before the lookup, so the previous selection's values do not remain
        /// while it runs. When definitions are found, both flags become true, which means
        /// installing them is the default. The user can then clear
        /// ShouldInstallTypeScriptDefinitions before installing.
        /// </summary>
        private Task SetShouldInstallTypeScriptDefinitions()
        {
            return ExecuteBusyActionAsync(async () =>
                {
                    this.HasTypeScriptDefinitions = false;
                    this.ShouldInstallTypeScriptDefinitions = false;

                    if (this.HasSelectedItem)
                    {
                        var res = await this.SelectedItem.GetTypeScriptDefinitionsAsync();
                        if (res != null)
                        {
                            this.HasTypeScriptDefinitions = true;
                            this.ShouldInstallTypeScriptDefinitions = true;
                        }
                    }
                });
        }
    }
}
