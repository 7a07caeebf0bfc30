/*
 * Wraps the client's remote build and project operations: it logs and submits build requests,
 * uploads a project package and then sets its app identifier, deletes project data, and fetches a
 * LiveSync token. Each service-contract call goes through an executor taken from the shared HTTP
 * service context. Package upload chooses, by file size, between a multipart upload followed by a
 * server-side import by file name and a direct stream import. The upload is awaited before the
 * property is set, so the property call only runs after a successful import.
 */
namespace Telerik.BlackDragon.Client.Build.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.ServerClient;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.Data.ServerProjectService;
    using Telerik.BlackDragon.Common.Helpers;

    public class BuildService
    {
        /// <summary>
        /// Equals 50 * 1024 * 1024 bytes; only packages strictly larger than this use multipart
        /// upload, so a package of exactly 52428800 bytes is imported as a stream.
        /// </summary>
        private const long MultipartUploadThreshold = 52428800L;

        /// <summary>
        /// One instance is shared by every BuildService built with the two-argument constructor.
        /// </summary>
        private static readonly IFileSystemHelper defaultFileSystemHelper = new FileSystemHelper();

        private readonly IFileSystemHelper fileSystemHelper;
        private readonly IHttpServiceContext httpServiceContext;
        private readonly Logging.ILogger logger;

        public BuildService(IHttpServiceContext httpServiceContext, Logging.ILogger logger)
            : this(httpServiceContext, logger, defaultFileSystemHelper)
        {
        }

        public BuildService(IHttpServiceContext httpServiceContext, Logging.ILogger logger, IFileSystemHelper fileSystemHelper)
        {
            this.httpServiceContext = httpServiceContext;
            this.fileSystemHelper = fileSystemHelper;
            this.logger = logger;
        }

        public async Task<BuildResultData> BuildProjectAsync(ApplicationProjectInfo applicationProjectInfo, IDictionary<string, string> parameters)
        {
            // The parameters are copied into a new dictionary, which is what the logging and
            // request helpers take; a null argument throws here before anything is logged or sent.
            var buildProperties = new Dictionary<string, string>(parameters);
            this.LogBuildRequest(applicationProjectInfo.ProjectName, buildProperties);

            var buildPackageResult = await this.BuildPackageAsync(applicationProjectInfo, buildProperties);

            this.LogBuildStatus(buildPackageResult);
            return buildPackageResult;
        }

        /// <summary>
        /// Evaluated lazily and case-sensitively; values Enum.TryParse rejects are silently
        /// dropped, while numeric strings are accepted even if they match no named platform.
        /// </summary>
        public static IEnumerable<DevicePlatform> ParsePlatforms(IEnumerable<string> values)
        {
            foreach (var value in values)
            {
                DevicePlatform platformParsed;
                if (Enum.TryParse(value, out platformParsed))
                {
                    yield return platformParsed;
                }
            }
        }

        private void LogBuildStatus(BuildResultData buildResultData)
        {
            // A null result or any status other than Success or Skipped falls through to the
            // failure log, which includes the server output.
            var buildStatus = buildResultData.GetBuildResult();
            if (buildStatus != null && buildStatus.Status == TargetResultStatus.Success)
            {
                this.logger.LogMessage("Server build succeeded.");
                return;
            }

            if (buildStatus != null && buildStatus.Status == TargetResultStatus.Skipped)
            {
                this.logger.LogMessage("Server build skipped.");
                return;
            }

            this.logger.LogException(string.Format("Server build failed. Server output: {0}.", buildResultData.Output));
        }

        private void LogBuildRequest(string projectName, Dictionary<string, string> buildProperties)
        {
            // Each property becomes one "key=value" line; an empty dictionary yields an empty
            // parameter list in the message.
            var buildParametersString = string.Join("\n", buildProperties.Select(p => string.Format("{0}={1}", p.Key, p.Value)));
            this.logger.LogHighPriority(string.Format("Sending build request for project {0} with parameters {1}.", projectName, buildParametersString));
        }

        private async Task<BuildResultData> BuildPackageAsync(ApplicationProjectInfo applicationProjectInfo, Dictionary<string, string> buildProperties)
        {
            // The copied properties travel to the server inside a BuildRequestData.
            var result = await this.httpServiceContext.GetExecutor<IApplicationBuildServiceContract>().ExecuteAsync(s => s.BuildProject(applicationProjectInfo, new BuildRequestData(buildProperties)));
            return result;
        }

        public async Task UploadAndConfigurePackageAsync(ProjectInfo projectInfo, string pathToPackage, string appIdentifier, bool isIncrementalBuild)
        {
            // AppIdentifier is the only property set after upload.
            var projectProperties = new Dictionary<string, string>()
            {
                { "AppIdentifier", appIdentifier }
            };

            await this.UploadProjectAsync(projectInfo, pathToPackage, isIncrementalBuild);

            await this.GetProjectServiceExecutor().ExecuteAsync(s => s.SetProjectProperty(projectInfo, projectProperties, null));
        }

        private async Task UploadProjectAsync(ProjectInfo projectInfo, string pathToPackage, bool isIncrementalBuild)
        {
            var packageFileInfo = new FileInfo(pathToPackage);
            // FileInfo.Length throws if the file does not exist. A 60 MiB package exceeds the
            // threshold and goes multipart; a 10 MiB one is streamed directly.
            if (packageFileInfo.Length > MultipartUploadThreshold)
            {
                var uploadService = new MultipartUploadService(this.httpServiceContext, this.fileSystemHelper);
                await uploadService.UploadFile(pathToPackage, packageFileInfo.Name);

                // The server imports the previously uploaded file by its name; the incremental
                // flag is inverted, so a full build passes true.
                await this.GetProjectServiceExecutor().ExecuteAsync(s => s.ImportLocalProject(projectInfo, packageFileInfo.Name, !isIncrementalBuild));
            }
            else
            {
                // The stream stays open until the awaited import finishes, then is disposed.
                using (var package = this.fileSystemHelper.OpenFile(pathToPackage))
                {
                    await this.GetProjectServiceExecutor().ExecuteAsync(s => s.ImportProject(projectInfo, package, !isIncrementalBuild));
                }
            }
        }

        private IOperationExecutor<IProjectServiceContract> GetProjectServiceExecutor()
        {
            return this.httpServiceContext.GetExecutor<IProjectServiceContract>();
        }

        public async Task DeleteProjectDataAsync(ProjectInfo projectInfo)
        {
            // The second message is written only if the delete call completes without throwing.
            this.logger.LogMessage("Deleting project data from cloud...");
            await this.httpServiceContext.GetExecutor<IProjectServiceContract>().ExecuteAsync(x => x.DeleteSolution(projectInfo));
            this.logger.LogMessage("Deleted project data from cloud.");
        }

        public async Task<string> GetLiveSyncToken(ApplicationProjectInfo projectInfo)
        {
            this.logger.LogMessage("Requesting LiveSync token.");
            // The token is returned exactly as the server sends it.
            var token = await this.httpServiceContext.GetExecutor<IApplicationCordovaServiceContract>().ExecuteAsync(s => s.GetLiveSyncToken(projectInfo));
            return token;
        }
    }
}
