using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Build manager contract
    /// </summary>
    public interface IBuildManager
    {
        /// <summary>
        /// Gets the last build summary.
        /// </summary>
        /// <value>The summary of the last build.</value>
        BuildSummary LastBuildSummary { get; }

        #region Events

        /// <summary>
        /// Occurs when build process starts
        /// </summary>
        event EventHandler BuildStarted;

        /// <summary>
        /// Occurs when build process is completed
        /// </summary>
        event EventHandler BuildCompleted;

        /// <summary>
        /// Occurs when build process is canceled
        /// </summary>
        event EventHandler BuildCanceled;

        /// <summary>
        /// Occurs when build process has failed
        /// </summary>
        event EventHandler BuildFailed;

        #endregion

        /// <summary>
        /// Builds the current project and downloads all packages.
        /// </summary>
        /// <param name="buildRequestData">Build request data.</param>
        /// <param name="devicePlatforms">A list of device platforms of the currently opened project.</param>
        /// <returns>
        /// Build summary.
        /// </returns>
        Task<BuildSummary> BuildCurrentProjectAndDownloadApplication(BuildRequestData buildRequestData, params Common.Data.MobileService.DevicePlatform[] devicePlatforms);
    }
}
