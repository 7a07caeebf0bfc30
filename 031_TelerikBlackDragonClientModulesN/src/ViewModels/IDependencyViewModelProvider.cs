/*
 * Declares an asynchronous provider that builds a sequence of dependency view models from a
 * package JSON model, returned through a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.NativeScript.ViewModels
{
    public interface IDependencyViewModelProvider
    {
        Task<IEnumerable<IDependencyViewModel>> GetDependencyViewModelsAsync(IPackageJsonModel packageJsonModel);
    }
}
