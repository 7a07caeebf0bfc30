using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.FileSystemService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Handles downloading build results reference to a remote server location from within the app.
    /// </summary>
    [Export(typeof(IBuildResultDownloadHandler))]
    public class BuildResultsDownloader : BuildResultDownloaderBase
    {
        /// <summary>
        /// Gets or sets the <see cref="IHttpServiceContext"/> instance to be used by this instance.
        /// </summary>
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IFileSystemHelper"/> instance to be used by this instance.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; } 

        /// <summary>
        /// Downloads the build results which are specified with a path corresponding to a file in a remote server location to the specified output directory path.
        /// </summary>
        /// <param name="applicationProjectInfo">Instance of <see cref="ApplicationProjectInfo"/> representing the application project info.</param>
        /// <param name="outputPath">The directory to which the files will be downloaded, null or empty string if current directory should be used to download the file.</param>
        /// <param name="buildResultData">Instance of <see cref="BuildResultData" /> representing build result data.</param>
        /// <returns></returns>
        public override IEnumerable<Task<BuildDownloadResult>> DownloadAsync(ApplicationProjectInfo applicationProjectInfo, string outputPath, BuildResultData buildResultData)
        {
            // Lazy sequence: each enumeration starts a fresh set of downloads, so callers should
            // enumerate once. Only items in local path format are taken; the rest are left to
            // other handlers.
            return buildResultData.GetBuildResultItems()
                                  .Where(item => item.IsLocalPathFormat())
                                  .Select(item => this.DownloadFileAsync(applicationProjectInfo, item, outputPath));
        }

        /// <summary>
        /// Determines whether this instance can handle the specified build result data.
        /// </summary>
        /// <param name="buildResultData"><see cref="BuildResultData" /> to be examined.</param>
        /// <returns>
        ///   <c>true</c> if this instance can handle the specified build result data; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanHandle(BuildResultData buildResultData)
        {
            // True if at least one item is in local path format; mixed results may also be claimed
            // by the URL downloader.
            return buildResultData.GetBuildResultItems()
                                  .Any(item => item.IsLocalPathFormat());
        }

        /// <summary>
        /// Fetches one item through the server's application file service and saves it to its local
        /// destination.
        /// </summary>
        private async Task<BuildDownloadResult> DownloadFileAsync(ApplicationProjectInfo applicationProjectInfo, TaskItemData item, string baseOutputPath)
        {
            var originPath = item.GetValueOrDefault("FullPath");
            // The server resolves files relative to the project folder, e.g. project "App" and
            // path "bin/app.apk" give "App\bin\app.apk".
            var relativeServerPath = Path.Combine(applicationProjectInfo.ProjectName, originPath);
            var destination = item.GetLocalDestination(baseOutputPath);

            // Logged before the request, so a start message can appear without a matching
            // completion if the request fails.
            this.OnDownloadStarted(originPath, destination);

            using (var response = await this.HttpServiceContext.GetExecutor<IApplicationFileSystemServiceContract>().RequestAsync(service =>
            {
                service.GetFile(applicationProjectInfo.ToApplicationInfo(), relativeServerPath);
            }))
            {
                // Throws with the server path in the message on a non-success status, so nothing
                // is written locally.
                await response.EnsureSuccessStatusCode(string.Format("Unable to download resource {0}", relativeServerPath));

                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    // Completion is logged and the result returned only after the whole stream has
                    // been saved.
                    this.FileSystemHelper.Save(destination, stream);
                    this.OnDownloadCompleted(destination);
                    return new BuildDownloadResult(item, destination);
                }
            }
        }
    }
}
