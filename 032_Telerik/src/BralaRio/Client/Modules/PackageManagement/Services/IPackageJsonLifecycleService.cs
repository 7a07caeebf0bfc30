/*
 * Manages the lifetime of a per-project package.json model: create and update return the model
 * asynchronously, while destroy runs synchronously and returns nothing.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	public interface IPackageJsonLifecycleService
	{
		Task<IPackageJsonModel> CreatePackageJsonModelAsync(IWelmelinProject project);
		void DestroyPackageJsonModel(IWelmelinProject project);
		Task<IPackageJsonModel> UpdatePackageJsonModelAsync(IWelmelinProject project);
	}
}
