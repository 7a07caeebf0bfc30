/*
 * Declares one asynchronous call that syncs the project for a named configuration.
 */
using Telerik.BlackDragon.Common.Data;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    public interface ICloudSyncContext
    {
        Task SyncProjectAsync(string configuration);
    }
}
