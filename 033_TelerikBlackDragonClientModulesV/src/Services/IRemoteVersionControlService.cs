/*
 * Declares async remote lookup for an ApplicationInfo, and a clone from ApplicationCloneData and a
 * remote URL that yields a TapApplication.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.VersionControlService;

namespace Telerik.BlackDragon.Client.Modules.VersionControl.Services
{
    public interface IRemoteVersionControlService
    {
        Task<string> GetRemoteAsync(ApplicationInfo applicationInfo);

        Task<TapApplication> CloneAsync(ApplicationCloneData cloneData, string remoteUrl);
    }
}
