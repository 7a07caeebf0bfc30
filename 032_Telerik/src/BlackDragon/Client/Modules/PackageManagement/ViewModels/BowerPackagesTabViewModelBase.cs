/*
 * Loads Bower package search results for a package tab and wraps them in view models. Each query's
 * service call is kept in a process-wide memory cache for 60 seconds. Blacklisted names are then
 * dropped, as are packages whose website the duplicates list assigns to another name.
 * ApplyItemsFilter runs the search as a busy action; on the synchronization context it clears the
 * items, loads the results, marks installed packages through the subclass's
 * GetInstalledPackagesAsync, and then refreshes the list. Locally, every search word must match
 * the name or a keyword, and an exact name match on the first word outranks star count.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.Caching;
    using System.Threading.Tasks;
    using BlackDragon.Common.Data;
    using Client.ComponentModel;
    using Client.Core;
    using Client.Logging;
    using Services;

    public abstract class BowerPackagesTabViewModelBase : PackagesViewModelBase<BowerPackageViewModel>
    {
        /// <summary>
        /// Joins search words into a single query string for the service.
        /// </summary>
        private const string BowerPackagesSearchWordsSeparator = "+";

        /// <summary>
        /// Static, so every tab instance shares the cached results; entries are keyed by the query
        /// string.
        /// </summary>
        private static readonly MemoryCache bowerPackagesCache = new MemoryCache(BowerPackagesCacheIdentifier);

        private const string BowerPackagesCacheIdentifier = "BowerPackagesCache";

        private const int BowerPackagesCacheSecondsTimeout = 60;

        [Import]
        public IBowerPackagesService BowerPackagesService { get; set; }

        protected override string PackageType
        {
            get { return "BowerPackage"; }
        }

        public override void ApplyItemsFilter(string filter)
        {
            // Null becomes empty, which is the same query GetPackagesAsync() issues. Example: "
            // jquery ui " trims to "jquery ui", then becomes "jquery+ui".
            var searchFilter = (filter ?? string.Empty).Trim(' ').Replace(" ", BowerPackagesSearchWordsSeparator);

            this.ExecuteBusyActionAsync(() => this.GetPackagesAsync(searchFilter)
                                                  .ContinueOnSynchronizationContextWith(async packagesTask =>
                                                  {
                                                      // Clearing first keeps results from the previous
                                                      // query out of the list, and installed flags are set
                                                      // only after LoadItems so they land on the new
                                                      // items.
                                                      this.ProtectedItems.Clear();

                                                      this.LoadItems(packagesTask.Result);
                                                      await this.SelectInstalledPackagesAsync();
                                                      this.UpdateItems();
                                                  }),
                LoadingPackagesLabel);
        }

        protected override Task<IEnumerable<BowerPackageViewModel>> GetPackagesAsync()
        {
            return this.GetPackagesAsync(string.Empty);
        }

        protected override async Task SelectInstalledPackagesAsync()
        {
            IEnumerable<PackageData> installedPackages = await this.GetInstalledPackagesAsync();

            this.SetInstalledPackage(installedPackages);
        }

        protected abstract Task<IEnumerable<PackageData>> GetInstalledPackagesAsync();

        protected override bool ItemsFilter(BowerPackageViewModel package)
        {
            // With no search words, All returns true and every package passes. Matching is
            // case-insensitive substring matching against the name or any keyword.
            return this.SearchWords.All(searchWord =>
                package.Name.Contains(searchWord, StringComparison.OrdinalIgnoreCase) ||
                    package.Keywords.Any(keyword => keyword.Contains(searchWord, StringComparison.OrdinalIgnoreCase)));
        }

        protected override IEnumerable Prioritize(IEnumerable<BowerPackageViewModel> items)
        {
            var prioritizedItems = items.OrderByDescending(c => c.Stars);

            var word = this.SearchWords.FirstOrDefault();

            if (word != null)
            {
                // LINQ ordering is stable, so this second sort keeps star order within the
                // matching and non-matching groups. Example: for word "jquery", a package named
                // "jquery" precedes "jquery-ui" even with fewer stars.
                return prioritizedItems.OrderByDescending(c => c.Name.EqualsOrdinalIgnoreCase(word));
            }

            return prioritizedItems;
        }

        protected override bool CanExecuteInstallPackage()
        {
            return this.HasSelectedItemAndLoaded() && !this.SelectedItem.IsInstalled;
        }

        private void SetInstalledPackage(IEnumerable<PackageData> installedPackages)
        {
            // Names are compared with ==, which is exact and case-sensitive, unlike the search
            // filter.
            foreach (var package in this.Items.OfType<BowerPackageViewModel>())
            {
                package.IsInstalled = installedPackages.Any(p => p.Name == package.Name);
            }
        }

        protected override void OnPackageInstalled(BowerPackageViewModel package)
        {
            base.OnPackageInstalled(package);

            package.IsInstalled = this.Items.OfType<BowerPackageViewModel>()
                                              .Any(p => p.Name == package.Name);
        }

        private async Task<IEnumerable<BowerPackageViewModel>> GetPackagesAsync(string searchQuery)
        {
            // The cache lookup and the filter fetch run one after the other, not concurrently.
            IEnumerable<BowerPackageData> bowerPackages = await GetPackagesFromCacheAsync(searchQuery);
            var filters = await this.BowerPackagesService.GetFilters();

            return FilterPackages(bowerPackages, filters)
                .Select(BowerPackageViewModel.Create)
                .ToArray();
        }

        private async Task<IEnumerable<BowerPackageData>> GetPackagesFromCacheAsync(string searchQuery)
        {
            // Lazy defers the service call until Value is read, so no request is sent when another
            // entry for this query is already cached and non-empty.
            Lazy<Task<IEnumerable<BowerPackageData>>> newPackages =
                new Lazy<Task<IEnumerable<BowerPackageData>>>(() => this.BowerPackagesService.GetPackagesAsync(searchQuery));

            // AddOrGetExisting returns null when it stored this Lazy, and the existing entry
            // otherwise. The expiry is absolute, 60 seconds from now.
            var bowerPackages =
                bowerPackagesCache.AddOrGetExisting(searchQuery,
                                                    newPackages,
                                                    new DateTimeOffset(DateTime.Now.AddSeconds(BowerPackagesCacheSecondsTimeout)))
                                                as Lazy<Task<IEnumerable<BowerPackageData>>>;
            try
            {
                // A null here means the new Lazy was stored, and the code falls through to start
                // it below. A cached result that is empty also falls through, issuing a fresh,
                // uncached request.
                if (bowerPackages != null)
                {
                    var packages = await bowerPackages.Value;

                    if (packages.Any())
                    {
                        return packages;
                    }
                }

                return await newPackages.Value;
            }
            catch (Exception ex)
            {
                // Removing the entry lets the next search for this query retry instead of reusing
                // the faulted task until expiry. The caller then sees an empty list.
                bowerPackagesCache.Remove(searchQuery);
                this.Logger.LogException(ex);
                return Enumerable.Empty<BowerPackageData>();
            }
        }

        private static IEnumerable<BowerPackageData> FilterPackages(IEnumerable<BowerPackageData> packages,
                                                                    BowerPackagesFilters filters)
        {
            return packages
                .Where(p => !filters.Blacklist.Contains(p.Name))
                .Where(p => IsWhitelistedPackage(p, filters.DuplicatesList));
        }

        private static bool IsWhitelistedPackage(BowerPackageData package, IDictionary<string, string> whitelist)
        {
            // A package is kept if it has no website, if its website is not listed, or if the list
            // maps that website to its own name. Example: with site X mapped to "a", package "b"
            // at X is dropped and "a" is kept.
            return 
                string.IsNullOrEmpty(package.Website) 
                || !whitelist.ContainsKey(package.Website) 
                || whitelist[package.Website] == package.Name;
        }

        protected BowerPackagesTabViewModelBase()
        {
        }
    }
}
