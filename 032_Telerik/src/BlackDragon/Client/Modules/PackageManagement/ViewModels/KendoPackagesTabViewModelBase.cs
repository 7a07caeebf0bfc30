/*
 * Shared base for Kendo UI package tabs. It loads packages through the imported service, wraps
 * each record in a package view model and filters items by search words against their keywords.
 * Subclasses supply the installed package through GetCurrentPackageAsync.
 * SelectInstalledPackagesAsync matches that package by name and version against the loaded items,
 * and after an install the flags are reset so that one package is marked. Installing is allowed
 * only for a loaded, selected package that is not installed and needs no purchase.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data.KendoService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public abstract class KendoPackagesTabViewModelBase : PackagesViewModelBase<KendoPackageViewModel>
    {
        /// <summary>
        /// MEF sets this import after construction, so it is still null inside the constructor.
        /// </summary>
        [Import]
        public IKendoPackagesService KendoPackagesService { get; set; }
        protected override string PackageType
        {
            get
            {
                return "KendoUI";
            }
        }
        protected override string ConfirmationMessage
        {
            get
            {
                return "This operation will overwrite any existing Kendo UI framework files and any changes to those files will be lost. Are you sure you want to continue?";
            }
        }
        protected abstract Task<KendoPackageData> GetCurrentPackageAsync();
        protected override async Task<IEnumerable<KendoPackageViewModel>> GetPackagesAsync()
        {
            var packages = await this.KendoPackagesService.GetPackages();
            // ToArray builds the wrappers once. Without it, each enumeration would create new view
            // models and lose their IsInstalled flags.
            return packages.Select(KendoPackageViewModel.Create).ToArray();
        }
        protected override bool ItemsFilter(KendoPackageViewModel package)
        {
            if (this.SearchWords != null && this.SearchWords.Any())
            {
                // Every search word must occur, ignoring case, inside at least one keyword. For
                // example, "kendo 2014" matches a package with keywords "Kendo" and "2014.1.318".
                return this.SearchWords.All(seachedWord => package.Keywords.Any(keyword => keyword.Contains(seachedWord, System.StringComparison.InvariantCultureIgnoreCase)));
            }
            else
            {
                // A null or empty word list lets every package through.
                return true;
            }
        }
        protected override bool CanExecuteInstallPackage()
        {
            return this.HasSelectedItemAndLoaded() &&
                !this.SelectedItem.IsInstalled &&
                !this.SelectedItem.NeedPurchase;
        }
        protected override async Task SelectInstalledPackagesAsync()
        {
            var installedPackage = await GetCurrentPackageAsync();
            if (installedPackage != null)
            {
                // Name and version must both match exactly. When nothing matches, all flags stay
                // as they were.
                var package = this.Items.OfType<KendoPackageViewModel>().FirstOrDefault(p => p.Name == installedPackage.Name && p.Version == installedPackage.Version);
                if (package != null)
                {
                    package.IsInstalled = true;
                }
            }
        }
        protected override void OnPackageInstalled(KendoPackageViewModel package)
        {
            base.OnPackageInstalled(package);
            // The base handler runs even for a null package. Only the installed flags are skipped.
            if (package != null)
            {
                this.ChangeInstalledPackage(package);
            }
        }
        private void ChangeInstalledPackage(KendoPackageViewModel package)
        {
            // Every loaded item is cleared first, so at most one stays marked. The passed instance
            // is then flagged only if the list holds a package with the same name and version.
            var packages = this.Items.OfType<KendoPackageViewModel>();
            foreach (var p in packages)
            {
                p.IsInstalled = false;
            }
            package.IsInstalled = packages.Any(p => p.Name == package.Name && p.Version == package.Version);
        }
    }
}
