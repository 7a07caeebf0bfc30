/*
 * Lets callers sync a project without an argument by passing null to the context's own
 * SyncProjectAsync.
 */
namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    using System.Threading.Tasks;

    public static class CloudSyncContextExtensions
    {
        public static Task SyncProjectAsync(this ICloudSyncContext cloudSyncContext)
        {
            return cloudSyncContext.SyncProjectAsync(null);
        }
    }
}
