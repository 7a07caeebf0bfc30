/*
 * Declares an asynchronous service that migrates an application project to a target version,
 * yielding a MigrationResult.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.NativeScript
{
    public interface IRemoteNativeScriptService
    {
        Task<MigrationResult> MigrateAsync(ApplicationProjectInfo projectInfo, System.Version targetVersion);
    }
}
