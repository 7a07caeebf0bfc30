/*
 * Exposes a project's package.json model asynchronously, plus a DependenciesChanged event that
 * carries DependenciesChangedEventArgs to subscribers.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	public interface IPackageJsonService
	{
		event EventHandler<DependenciesChangedEventArgs> DependenciesChanged;
		Task<IPackageJsonModel> GetPackageJsonModelAsync(IWelmelinProject project);
	}
}
