using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Implentation that handles a platform-specific result type of a build result data.
    /// </summary>
    public interface IBuildResultDownloadHandler
    {
        /// <summary>
        /// Called before DownloadAsync so download messages go to the given logger.
        /// </summary>
        void ConfigureLogger(ILogger logger);

        /// <summary>
        /// Downloads the platform-specific resources asynchronously.
        /// </summary>
        /// <param name="applicationProjectInfo">The application project information.</param>
        /// <param name="outputPath">The output path.</param>
        /// <param name="buildResultData">The build result data.</param>
        /// <returns>An awaitable sequence of package download results.</returns>
        IEnumerable<Task<BuildDownloadResult>> DownloadAsync(ApplicationProjectInfo applicationProjectInfo, string outputPath, BuildResultData buildResultData);

        /// <summary>
        /// Determines whether the specified build result data can be handled.
        /// </summary>
        /// <param name="buildResultData">The build result data.</param>
        /// <returns>True if the build result data can be handled by this implementation; false otherwise.</returns>
        bool CanHandle(BuildResultData buildResultData);
    }
}
