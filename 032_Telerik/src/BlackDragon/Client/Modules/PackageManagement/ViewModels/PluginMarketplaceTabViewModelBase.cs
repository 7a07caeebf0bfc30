/*
 * Base for marketplace plugin tabs. It loads plugins compatible with the project's framework and
 * framework version, filters them by search words, selected platforms and tags, lists installed
 * ones first, and drives the install and uninstall commands. Any change to the selected platforms
 * or tags reruns UpdateItems. Command availability is re-queried when the busy state, the selected
 * plugin or that plugin's selected version changes, which needs the version-change handler moved
 * from the old selection to the new one. Subclasses supply the project and the actual uninstall.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.Logging;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public abstract class PluginMarketplaceTabViewModelBase : PackagesViewModelBase<MarketplaceVersionsViewModel>
    {
        private const string UninstallPackagesLabel = "Uninstalling package...";

        protected abstract IWelmelinProject ProjectNode { get; }

        [Import]
        public IPluginMarketplaceService PluginMarketplaceService { get; set; }

        public ObservableCollection<DevicePlatform> SelectedPlatforms { get; private set; }

        public ObservableCollection<MarketplacePluginTag> SelectedTags { get; private set; }

        public DelegateCommand UninstallPackageCommand { get; private set; }

        public virtual System.Collections.Generic.IEnumerable<DevicePlatform> DevicePlatforms { get; private set; }

        public System.Collections.Generic.IEnumerable<MarketplacePluginTag> Tags { get; private set; }

        protected IProjectMetadata ProjectMetadata
        {
            // Read from the subclass's project on every access, not cached.
            get { return this.ProjectNode.Metadata; }
        }

        protected override string PackageType
        {
            get
            {
                return "MarketplacePlugin";
            }
        }


        public PluginMarketplaceTabViewModelBase()
        {
            this.SelectedPlatforms = new ObservableCollection<DevicePlatform>();
            // Any add or remove in either selection rebuilds the visible items.
            this.SelectedPlatforms.CollectionChanged += (_, __) => this.UpdateItems();

            this.SelectedTags = new ObservableCollection<MarketplacePluginTag>();
            this.SelectedTags.CollectionChanged += (_, __) => this.UpdateItems();

            // The lambda discards the returned task; errors are caught inside
            // UninstallSelectedPackageAsync.
            this.UninstallPackageCommand = new DelegateCommand(() => this.UninstallSelectedPackageAsync(), this.CanExecuteUninstallPackage);

            // Every DevicePlatform value is offered; the tag list leaves out None.
            this.DevicePlatforms = Enum.GetValues(typeof(DevicePlatform)).OfType<DevicePlatform>().ToArray();
            this.Tags = Enum.GetValues(typeof(MarketplacePluginTag)).OfType<MarketplacePluginTag>().Where(t => t != MarketplacePluginTag.None).ToArray();
        }

        protected async override Task<System.Collections.Generic.IEnumerable<MarketplaceVersionsViewModel>> GetPackagesAsync()
        {
            var framework = this.ProjectMetadata.GetFramework();
            var frameworkVersion = this.ProjectMetadata.GetFrameworkVersion();

            var pluginVersions = await this.PluginMarketplaceService.GetPluginsAsync(framework, frameworkVersion);

            // Plugins without any version are dropped before being wrapped.
            return pluginVersions.Where(plugin => plugin.Versions.Any())
                .Select(plugin => new MarketplaceVersionsViewModel(plugin));
        }

        /// <summary>
        /// A plugin shows when every search word is part of its identifier or of a keyword of its selected
        /// version (author, name), that version supports every selected platform, and, with tags selected, its
        /// publisher tag is one of them.
        /// </summary>
        protected override bool ItemsFilter(MarketplaceVersionsViewModel plugin)
        {
            var version = plugin.SelectedItem;
            // A null platform list counts as supporting nothing, so any selected platform hides
            // the plugin; no selection passes everything, because All over an empty set is true.
            var platforms = version.Platforms ?? Enumerable.Empty<DevicePlatform>();

            // Each entry in SearchWords must match somewhere, and an empty SearchWords passes
            // every plugin.
            return this.SearchWords.All(word =>
                    plugin.Identifier.Contains(word, StringComparison.OrdinalIgnoreCase) ||
                    version.Keywords.Any(keyword => keyword.Contains(word, StringComparison.OrdinalIgnoreCase)))
                && this.SelectedPlatforms.All(platforms.Contains)
                && (this.SelectedTags.Count == 0 || this.SelectedTags.Contains(version.PluginTag));
        }

        protected override bool CanExecuteInstallPackage()
        {
            // An installed plugin can be installed again only when CanChangeVersion is true, which
            // lets it switch version.
            return this.HasSelectedItemAndLoaded() && (!this.SelectedItem.IsInstalled || this.SelectedItem.CanChangeVersion);
        }

        protected bool CanExecuteUninstallPackage()
        {
            return this.HasSelectedItemAndLoaded();
        }

        protected override System.Collections.IEnumerable Prioritize(System.Collections.Generic.IEnumerable<MarketplaceVersionsViewModel> items)
        {
            // Installed plugins come first, because descending order puts true before false, then
            // the rest sort by the selected version's name and version.
            return items
                .OrderByDescending(item => item.IsInstalled)
                .ThenBy(item => item.SelectedItem.Name)
                .ThenBy(item => item.SelectedItem.Version);
        }

        protected override void OnIsBusyChanged()
        {
            // Busy changes re-query both commands' CanExecute before the base handling runs.
            this.InstallPackageCommand.RaiseCanExecuteChanged();
            this.UninstallPackageCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// Bumps the selected version's download count in place instead of reloading plugin data.
        /// </summary>
        protected override void OnPackageInstalled(MarketplaceVersionsViewModel package)
        {
            package.SelectedItem.DownloadsCount++;
        }

        /// <summary>
        /// Empty hook for subclasses, run after UninstallPackageAsync completes.
        /// </summary>
        protected virtual void OnPackageUninstalled(MarketplaceVersionsViewModel package)
        { }

        private async Task UninstallSelectedPackageAsync()
        {
            // Tracking isn't awaited, so it doesn't delay the uninstall; the event name is
            // "Uninstall" plus PackageType, here "UninstallMarketplacePlugin" unless a subclass
            // overrides it.
            this.AnalyticsService.TrackFeatureUsageAsync(PackageManagementTrackingConsts.Category, "Uninstall" + this.PackageType);
            try
            {
                // Runs under the busy indicator with the uninstall label; an exception is logged
                // by its message and sets PackageUpdateFailed instead of propagating.
                await this.ExecuteBusyActionAsync(this.UninstallPackageInternalAsync, UninstallPackagesLabel);
            }
            catch (Exception e)
            {
                this.Logger.LogException(e.Message);
                this.PackageUpdateFailed = true;
            }
        }

        protected override void OnSelectedItemChanging(EventArgs eventArgs)
        {
            // Detaches the outgoing plugin's version handler so it stops raising install-command
            // changes.
            base.OnSelectedItemChanging(eventArgs);

            if (this.SelectedItem != null)
            {
                this.SelectedItem.SelectedItemChanged -= this.OnSelectedVersionChanged;
            }
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            if (this.SelectedItem != null)
            {
                // Selecting another version re-queries install availability, since
                // CanChangeVersion may differ per version.
                this.SelectedItem.SelectedItemChanged += this.OnSelectedVersionChanged;
            }

            this.InstallPackageCommand.RaiseCanExecuteChanged();
            this.UninstallPackageCommand.RaiseCanExecuteChanged();
        }

        private void OnSelectedVersionChanged(object sender, EventArgs e)
        {
            // Only install depends on the selected version; uninstall checks selection and load
            // state alone.
            this.InstallPackageCommand.RaiseCanExecuteChanged();
        }

        private async Task UninstallPackageInternalAsync()
        {
            // Cleared before each attempt so an earlier failure doesn't linger; the caller's catch
            // sets it again on failure.
            this.PackageUpdateFailed = false;
            await this.UninstallPackageAsync(this.SelectedItem);

            // Reads SelectedItem again after the await, and is skipped when the uninstall throws.
            this.OnPackageUninstalled(this.SelectedItem);
        }

        protected abstract Task UninstallPackageAsync(MarketplaceVersionsViewModel plugin);
    }
}
