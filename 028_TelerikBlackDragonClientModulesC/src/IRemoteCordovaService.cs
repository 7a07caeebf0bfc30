/*
 * Declares asynchronous operations, each keyed by an ApplicationProjectInfo, that read a project's
 * activated device platforms or change the project. The changes are migrating its Cordova version
 * and activating a platform, and both return a MigrationResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    public interface IRemoteCordovaService
    {
        Task<IEnumerable<DevicePlatform>> GetActivatedPlatformsAsync(ApplicationProjectInfo projectInfo);

        Task<MigrationResult> MigrateCordovaAsync(ApplicationProjectInfo projectInfo, System.Version targetVersion);

        Task<MigrationResult> ActivatePlatformAsync(ApplicationProjectInfo projectInfo, DevicePlatform devicePlatform);
    }
}
