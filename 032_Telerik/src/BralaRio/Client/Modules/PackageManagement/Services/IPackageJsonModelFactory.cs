/*
 * Builds package.json models for a project, either synchronously from contents already in hand or
 * asynchronously from the project alone.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	public interface IPackageJsonModelFactory
	{
		IPackageJsonModel Create(PackageJsonContents packageJsonContents, IWelmelinProject project);
		Task<IPackageJsonModel> CreateAsync(IWelmelinProject project);
	}
}
