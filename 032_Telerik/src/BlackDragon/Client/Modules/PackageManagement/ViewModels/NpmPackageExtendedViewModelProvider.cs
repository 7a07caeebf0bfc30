/*
 * Builds package view models for a package-management UI from npm query results, either for one
 * page of search results or for the dependencies a project's package.json declares. MEF fills the
 * query, downloads and registry services and the logger through the imported properties. Both
 * methods pass the registry service, downloads service and logger to every view model they create,
 * so these imports must be set before either method is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Common.PackageManagement;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    [Export(typeof(INpmPackageExtendedViewModelProvider))]
    public class NpmPackageExtendedViewModelProvider : INpmPackageExtendedViewModelProvider
    {
        [Import]
        public INpmQueryService NpmQueryService { get; set; }

        [Import]
        public INpmDownloadsService NpmDownloadsService { get; set; }

        [Import]
        public INpmRegistryService NpmRegistryService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public async Task<IEnumerable<NpmPackageExtendedViewModel>> GetNpmPackagesAsync(
            string nameFilter,
            int startIndex,
            int maxCount,
            IPackageJsonModel projectPackageJson)
        {
            var packages = await this.NpmQueryService.GetPackagesAsync(nameFilter, startIndex, maxCount);

            // Select is lazy, so new view models are created each time the returned sequence is
            // enumerated, and they keep the query's order.
            var viewModels = packages.Select((foundPackage) => new NpmPackageExtendedViewModel(
                foundPackage,
                projectPackageJson,
                this.NpmRegistryService,
                this.NpmDownloadsService,
                this.Logger));

            return viewModels;
        }

        public async Task<IEnumerable<NpmPackageExtendedViewModel>> GetInstalledNpmPackagesAsync(IPackageJsonModel projectPackageJson)
        {
            // This makes one query task per dependency entry. Task.WhenAll enumerates them, so the
            // queries run concurrently, and a single failed query faults the whole await.
            var foundPackagesTasks = projectPackageJson.Contents.Dependencies.Select(async (dependency) =>
                    {
                        var packageName = dependency.Key;
                        var versionString = dependency.Value;
                        var packages = await this.NpmQueryService.GetPackagesAsync(packageName);
                        // A name query can return other packages too. Only a name that matches
                        // exactly under ordinal, case-sensitive comparison is accepted.
                        var foundPackage = packages.FirstOrDefault((package) => string.Equals(packageName, package.Name));

                        if (foundPackage != null)
                        {
                            return new NpmPackageExtendedViewModel(
                                packageName,
                                versionString,
                                foundPackage,
                                projectPackageJson,
                                this.NpmRegistryService,
                                this.NpmDownloadsService,
                                this.Logger);
                        }

                        // Null marks a dependency with no exact match. For example, dependencies
                        // {a, b} where only a is found give one view model.
                        return null;
                    });
            var foundPackages = await Task.WhenAll(foundPackagesTasks);
            var orderedPackages = foundPackages
                .Where((result) => result != null)
                .OrderByDescending((package) => package.Rating);
            return orderedPackages;
        }
    }
}
