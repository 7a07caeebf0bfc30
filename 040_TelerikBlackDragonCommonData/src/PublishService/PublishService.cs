/*
 * Declares publishing contracts in a solution-scoped variant and an application-scoped variant.
 * PublishFtp is a single POST with FTP connection data in the body. PublishToGitHubPages and
 * PublishToFtp instead return a session tied to an IClientCallback, and the caller then invokes
 * Publish on that session.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;
using Telerik.BlackDragon.Common.Data.ClientCallback;

namespace Telerik.BlackDragon.Common.Data.PublishService
{
    [Route("publish")]
    public interface IPublishServiceContract
    {
        [Route("ftp/{solutionName}/{projectName}"), HttpMethod("POST"), RequestHeader("X-Welmelin-SolutionSpace")]
        Task PublishFtp(ProjectInfo projectInfo, [FromBody]FtpConnectionData ftpConnectionData);

        Task<IGitPublishSession> PublishToGitHubPages(SolutionInfo solutionInfo, string remote);

        Task<IFtpPublishSession> PublishToFtp(ProjectInfo projectInfo, string remoteUrl);
    }

    [AppRoute("publish")]
    public interface IApplicationPublishServiceContract
    {
        [Route("ftp/{projectName}"), HttpMethod("POST"), RequestHeader("X-Welmelin-SolutionSpace")]
        Task PublishFtp(ApplicationProjectInfo projectInfo, [FromBody]FtpConnectionData ftpConnectionData);

        Task<IGitPublishSession> PublishToGitHubPages(ApplicationInfo appInfo, string remote);

        Task<IFtpPublishSession> PublishToFtp(ApplicationProjectInfo projectInfo, string remoteUrl);
    }

    public interface IGitPublishSession : IOperationSession<IClientCallback>
    {
        /// <summary>
        /// Unlike the FTP session, this Publish takes a force flag and yields a Uri.
        /// </summary>
        Task<Uri> Publish(bool force);
    }

    public interface IFtpPublishSession : IOperationSession<IClientCallback>
    {
        Task Publish();
    }
}
