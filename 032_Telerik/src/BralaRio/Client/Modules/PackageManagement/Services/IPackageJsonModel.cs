/*
 * Models one project's package.json: its file reference, parsed contents, validity with an error
 * message, edits to dependencies and dev dependencies, NativeScript variable settings, and an
 * asynchronous save. The add and remove methods return an IPackageJsonModel rather than nothing,
 * and only AddDependency takes default variables.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	public interface IPackageJsonModel
	{
		FileSystemReference FileReference { get; }
		PackageJsonContents Contents { get; }	

        bool IsValid { get; }
        string ErrorMessage { get; }

        IPackageJsonModel AddDependency(string package, string version, IDependencyVariables defaultVariables);
        IPackageJsonModel RemoveDependency(string package);
        IPackageJsonModel AddDevDependency(string package, string version);
        IPackageJsonModel RemoveDevDependency(string package);
        bool SetDefaultNativeScriptVariables(string packageName, IDependencyVariables defaultVariables);
        void UpdateNativeScriptVariables(string packageName, IDependencyVariables variables);

		Task SaveAsync();
	}
}
