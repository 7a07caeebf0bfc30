/*
 * Declares an asynchronous contract for Bower package work tied to an application project.
 * Searches by query return BowerPackageData, installs take a project and either one package or all
 * dependencies, and installed packages come back as general PackageData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public interface IBowerPackagesService
    {
        Task<IEnumerable<BowerPackageData>> GetPackagesAsync(string searchQuery);

        Task InstallBowerPackageAsync(ApplicationProjectInfo projectInfo, BowerPackageData package);

        Task InstallDependencies(ApplicationProjectInfo projectInfo);

        Task<IEnumerable<PackageData>> GetInstalledPackagesAsync(ApplicationProjectInfo projectInfo);

        Task<BowerPackagesFilters> GetFilters();
    }
}
