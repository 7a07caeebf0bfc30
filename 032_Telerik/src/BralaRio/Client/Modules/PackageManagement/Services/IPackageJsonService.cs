using System;
using System.Threading.Tasks;
using Telerik.BralaRio.Client.Mobile;

namespace Telerik.BralaRio.Client.Modules.PackageManagement.Services
{
	/// <summary>
	/// Hands out project models and raises DependenciesChanged when dependencies change.
	/// </summary>
	public interface IPackageJsonService
	{
		event EventHandler<DependenciesChangedEventArgs> DependenciesChanged;
		Task<IPackageJsonModel> GetPackageJsonModelAsync(IWelmelinProject project);
	}
}
