/*
 * Supplies NPM package view models asynchronously, either as a name-filtered page bounded by a
 * start index and maximum count, or as the installed set; both calls take the project's
 * package.json model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
	public interface INpmPackageExtendedViewModelProvider
	{
        Task<IEnumerable<NpmPackageExtendedViewModel>> GetNpmPackagesAsync(string nameFilter, int startIndex, int maxCount, IPackageJsonModel projectPackageJson);
        Task<IEnumerable<NpmPackageExtendedViewModel>> GetInstalledNpmPackagesAsync(IPackageJsonModel projectPackageJson);
	}
}
