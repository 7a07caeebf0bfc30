/*
 * Groups all versions of one marketplace plugin into a selectable list, wrapping each version
 * record in a plugin view model and selecting a default version at start. The installed version
 * string is set from outside. Setting it re-raises IsInstalled and CanChangeVersion and recomputes
 * IsUpdateAvailable by comparing the default and installed versions as semantic versions.
 * CanChangeVersion is also re-raised whenever the selection changes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.SemVer;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public class MarketplaceVersionsViewModel : ItemSelectionViewModelBase<MarketplacePluginViewModel>, IIdentifiable
    {
        private readonly MarketplacePluginVersionsDataBase pluginVersionsData;
        private string installedVersion;
        private bool isUpdateAvailable;
        public MarketplacePluginViewModel DefaultVersionPluginModel { get; private set; }
        public string Identifier
        {
            get
            {
                return this.pluginVersionsData.Identifier;
            }
        }
        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            // CanChangeVersion reads SelectedItem, so bound controls need this notice after each
            // selection change.
            this.RaisePropertyChanged(() => this.CanChangeVersion);
        }
        public string InstalledVersion
        {
            get
            {
                return this.installedVersion;
            }

            set
            {
                if (this.installedVersion != value)
                {
                    this.installedVersion = value;
                    this.RaisePropertyChanged("InstalledVersion");
                    this.RaisePropertyChanged(() => this.IsInstalled);
                    this.RaisePropertyChanged(() => this.CanChangeVersion);
                    // Example: default "1.2.0" and installed "1.1.5" set IsUpdateAvailable to
                    // true, and an installed "1.2.0" sets it to false.
                    this.IsUpdateAvailable = this.IsDefaultVersionNewerThanTheInstalled();
                }
            }
        }
        public bool IsInstalled
        {
            get
            {
                // Installed means only that some version string has been set, whatever its value.
                return this.InstalledVersion != null;
            }
        }
        public bool IsUpdateAvailable
        {
            get
            {
                return this.isUpdateAvailable;
            }

            set
            {
                if (this.isUpdateAvailable != value)
                {
                    this.isUpdateAvailable = value;
                    this.RaisePropertyChanged("IsUpdateAvailable");
                }
            }
        }
        public bool CanChangeVersion
        {
            get
            {
                // A plain string comparison, so "1.0" and "1.0.0" count as different. Example:
                // installed "1.1.5" with "1.2.0" selected gives true, and with "1.1.5" selected
                // gives false.
                return this.InstalledVersion != null && this.SelectedItem != null && this.InstalledVersion != this.SelectedItem.Version;
            }
        }
        public MarketplaceVersionsViewModel(MarketplacePluginVersionsDataBase pluginVersionsData)
        {
            this.pluginVersionsData = pluginVersionsData;
            var versions = pluginVersionsData.Versions.Select(c => new MarketplacePluginViewModel(c)).ToArray();
            // Items are loaded before GetDefaultVersion, which searches ProtectedItems.
            LoadItems(versions);
            this.DefaultVersionPluginModel = this.GetDefaultVersion();
            this.SelectedItem = this.DefaultVersionPluginModel;
        }
        private bool IsDefaultVersionNewerThanTheInstalled()
        {
            // Uses the default version model, which is null when the plugin has no versions.
            return this.DefaultVersionPluginModel.Version.ToSemVer().IsNewerThan(this.InstalledVersion.ToSemVer());
        }
        private MarketplacePluginViewModel GetDefaultVersion()
        {
            // Falls back to the first version when none equals DefaultVersion, and to null when
            // the list is empty.
            var defaultPlugin = this.ProtectedItems.FirstOrDefault(p => p.Version == this.pluginVersionsData.DefaultVersion);
            return defaultPlugin ?? this.ProtectedItems.FirstOrDefault();
        }
    }
}
