using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    public abstract class BuildResultDownloaderBase : IBuildResultDownloadHandler
    {
        /// <summary>
        /// When set, takes precedence over the imported default logger.
        /// </summary>
        private ILogger configuredLogger;

        /// <summary>
        /// Gets the default ILogger instance to be used.
        /// </summary>
        [Import]
        public ILogger DefaultLogger { get; set; }

        /// <summary>
        /// Gets the ILogger instance to be used by the current instance of this type.
        /// </summary>
        protected ILogger Logger
        {
            // Falls back to the MEF-imported logger until ConfigureLogger is called.
            get { return this.configuredLogger ?? this.DefaultLogger; }
        }

        /// <summary>
        /// Configures the current instance of <see cref="BuildResultDownloaderBase" /> to use the specified <see cref="ILogger" />.
        /// </summary>
        /// <param name="logger">ILogger instance to be used.</param>
        public void ConfigureLogger(ILogger logger)
        {
            // Passing null restores use of DefaultLogger.
            this.configuredLogger = logger;
        }

        /// <summary>
        /// When implemented in a derived class, downloads the build results which are specified with a local file path format to the specified output directory path.
        /// </summary>
        /// <param name="applicationProjectInfo">Instance of <see cref="ApplicationProjectInfo"/> representing the application project info.</param>
        /// <param name="outputPath">The directory to which the files will be downloaded, null or empty string if current directory should be used to download the file.</param>
        /// <param name="buildResultData">Instance of <see cref="BuildResultData" /> representing build result data.</param>
        /// <returns></returns>
        public abstract IEnumerable<Task<BuildDownloadResult>> DownloadAsync(ApplicationProjectInfo applicationProjectInfo, string outputPath, BuildResultData buildResultData);

        /// <summary>
        /// Determines whether this instance can handle the specified build result data.
        /// </summary>
        /// <param name="buildResultData"><see cref="BuildResultData" /> to be examined.</param>
        /// <returns>
        ///   <c>true</c> if this instance can handle the specified build result data; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool CanHandle(BuildResultData buildResultData);

        /// <summary>
        /// Called when the downloading operation has started.
        /// </summary>
        /// <param name="originPath">The origin path of the file that will be downloaded.</param>
        /// <param name="destinationPath">The destination path to which the file will be downloaded.</param>
        protected virtual void OnDownloadStarted(string originPath, string destinationPath)
        {
            // Logged at high priority so each download shows in normal output.
            this.Logger.LogHighPriority(string.Format("Downloading from {0} to {1}.", originPath, destinationPath));
        }

        /// <summary>
        /// Called when the file has been downloaded succesfully.
        /// </summary>
        /// <param name="destinationPath">The destination path to which the file will be downloaded.</param>
        protected virtual void OnDownloadCompleted(string destinationPath)
        {
            this.Logger.LogHighPriority(string.Format("File downloaded successfully at {0}.", destinationPath));
        }
    }
}
