using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using VceServiceModel = Telerik.BlackDragon.Common.Data.VersionControlService;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    /// <summary>
    /// There are two flows: remote cloning from the cloud app, and local cloning from a .citizen
    /// archive on disk. Each flow has its own URL lookup and dialog.
    /// </summary>
    public interface ICloudAppCloneService
    {
        /// <summary>
        /// Gets the url endpoint to clone a Cloud App's repository.
        /// </summary>
        Task<string> GetRemoteCloneUrlAsync(ApplicationInfo applicationInfo);

        /// <summary>
        /// Gets the cloud apps's url endpoint.
        /// </summary>
        /// <param name="filePath">Full File path to the .citizen archive.</param>
        Task<string> GetLocalCloneUrlAsync(string filePath);

        /// <summary>
        /// Shows the cloud app clone dialog
        /// </summary>
        /// <returns>Url that needs to be used to clone the repository.</returns>
        Task<CloudAppCloneRemoteResult> ShowCloneRemoteDialogAsync(VceServiceModel.ApplicationCloneData cloneData, string remoteUrl);

        /// <summary>
        /// Shows the clone app contents dialog
        /// </summary>
        /// <param name="filePath">.citizen archive file path</param>
        /// <param name="remoteUrl">Remote of the cloud app</param>
        Task<CloudAppCloneLocalResult> ShowCloneLocalDialogAsync(string filePath, string remoteUrl);
    }
}
