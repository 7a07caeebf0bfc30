/*
 * Declares Kendo package operations: listing downloadable packages, reading a project's current
 * package, and asynchronously switching a project to a chosen downloadable package.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.KendoService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public interface IKendoPackagesService
    {
        Task<IEnumerable<KendoDownloadablePackageData>> GetPackages();

        Task<KendoPackageData> GetCurrentPackage(ApplicationProjectInfo projectInfo);

        Task ChangeKendoPackage(ApplicationProjectInfo projectInfo, KendoDownloadablePackageData package);
    }
}
