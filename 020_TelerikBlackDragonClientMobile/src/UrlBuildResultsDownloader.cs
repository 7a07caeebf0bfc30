using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Handles build result items whose path is a web address, downloading them directly.
    /// </summary>
    [Export(typeof(IBuildResultDownloadHandler))]
    public class UrlBuildResultsDownloader : BuildResultDownloaderBase
    {
        [Import]
        public IRemoteFileHelper RemoteFileHelper { get; set; }

        /// <summary>
        /// Downloads the build results which are specified with a path corresponding to a url to the specified output directory path.
        /// </summary>
        /// <param name="applicationProjectInfo">Instance of <see cref="ApplicationProjectInfo"/> representing the application project info.</param>
        /// <param name="outputPath">The directory to which the files will be downloaded, null or empty string if current directory should be used to download the file.</param>
        /// <param name="buildResultData">Instance of <see cref="BuildResultData" /> representing build result data.</param>
        /// <returns></returns>
        public override IEnumerable<Task<BuildDownloadResult>> DownloadAsync(ApplicationProjectInfo applicationProjectInfo, string outputPath, BuildResultData buildResultData)
        {
            // Lazy sequence: each enumeration starts new downloads. Only URL-format items are
            // selected.
            return buildResultData.GetBuildResultItems()
                                  .Where(item => item.IsUrlPathFormat())
                                  .Select(async (item) =>
                                  {
                                      // For URL items, FullPath holds an absolute address; new Uri
                                      // throws if it is not one.
                                      var originPath = item.GetValueOrDefault("FullPath");
                                      var destination = item.GetLocalDestination(outputPath);

                                      this.OnDownloadStarted(originPath, destination);

                                      // Exceptions are logged here; completion is only logged if
                                      // the awaited download finishes without throwing.
                                      await this.RemoteFileHelper.DownloadFileAsync(new Uri(originPath), destination)
                                                                 .LogExceptions(this.Logger);

                                      this.OnDownloadCompleted(destination);

                                      return new BuildDownloadResult(item, destination);
                                  });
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
            // True if any item is in URL format.
            return buildResultData.GetBuildResultItems()
                                  .Any(item => item.IsUrlPathFormat());
        }
    }
}
