using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Client.Logging;
using System.Threading.Tasks;
using System;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    /// <summary>
    /// Downloads remote resource files into a local resources folder and serves their contents,
    /// starting at most one fetch per relative path for the life of the instance.
    /// </summary>
    [Export(typeof(IRemoteResourceService))]
    public class RemoteResourceService : IRemoteResourceService
    {
        /// <summary>
        /// Keyed by relative path. The Lazy wrapper keeps a concurrent first request from starting
        /// a second download, and a finished task, including a null result, stays cached.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<Task<IFileContents>>> getResourceFileContentsTasks;

        #region Construction

        public RemoteResourceService()
        {
            this.getResourceFileContentsTasks = new ConcurrentDictionary<string, Lazy<Task<IFileContents>>>();
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Gets the remote resources configuration.
        /// </summary>        
        [Import("ResourcesFrameworkConfiguration")]
        public IFrameworkConfiguration FrameworkResourcesConfiguration { get; set; }

        /// <summary>
        /// Gets the remote file helper service.
        /// </summary>        
        [Import]
        public Telerik.BlackDragon.Client.Services.IRemoteFileHelper RemoteFileHelper { get; set; }

        /// <summary>
        /// Gets the file system helper service.
        /// </summary>        
        [Import]
        public Telerik.BlackDragon.Common.Helpers.IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Repeated calls with the same path share one task, so a later change on the server is not
        /// picked up by this instance.
        /// </summary>
        public Task<IFileContents> GetRemoteResourceContentsAsync(string resourceRelativeFilePath)
        {
            return this.getResourceFileContentsTasks.GetOrAddSafe(resourceRelativeFilePath, this.GetRemoteResourceContentsFromServerAsync);
        }

        #endregion

        /// <summary>
        /// Gets the remote resource contents from the server and caches the local copy on the file system.
        /// </summary>
        /// <param name="resourceRelativeFilePath">The resource relative file path.</param>
        /// <returns>The task. Once completed, its result will be the contents of the remote resource. Returns null if error occurred.</returns>
        private async Task<IFileContents> GetRemoteResourceContentsFromServerAsync(string resourceRelativeFilePath)
        {
            // For example, "icons/a.png" becomes the remote base URI with that path appended, and
            // a local copy at the same relative path under LocalResourcesPath.
            var resourceRemoteUri = this.FrameworkResourcesConfiguration.ResourcesRemoteUri.Append(resourceRelativeFilePath);
            var resourceLocalFilePath = Path.Combine(this.FrameworkResourcesConfiguration.LocalResourcesPath, resourceRelativeFilePath);

            // Download the file; a failed download falls back to any existing local copy.
            try
            {
                // Writes straight over the local copy, so a successful download replaces any
                // earlier version of the file.
                await this.RemoteFileHelper.DownloadFileAsync(resourceRemoteUri, resourceLocalFilePath);
            }
            catch (Exception e)
            {
                // Only logged; an offline or failed download still lets an earlier cached copy be
                // served below.
                this.Logger.LogException(e);
            }

            if (this.FileSystemHelper.FileExists(resourceLocalFilePath))
            {
                return this.FileSystemHelper.GetFileContents(resourceLocalFilePath);
            }

            // Reached only when the download failed and there was no local copy; callers must
            // handle null.
            return null;
        }
    }
}
