/*
 * Raw settings streams under rawSettings, for the current user's files and for a solution's user
 * settings. Reads and POST saves share one route.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.IO;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [AllowExpiredTenantAccess]
    [Route("rawSettings")]
    public interface IRawSettingsServiceContract
    {
        /// <summary>
        /// file defaults to user-settings.xml and is not a route placeholder.
        /// </summary>
        [Route("currentUser")]
        Stream GetUserSettings(string file = "user-settings.xml");

        [Route("currentUser")]
        [HttpMethod("POST")]
        void SaveUserSettings([FromBody]Stream content, string file = "user-settings.xml");


        [Route("solution/{solutionName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        Stream GetSolutionUserSettings(SolutionInfo solutionInfo);

        [HttpMethod("POST")]
        [Route("solution/{solutionName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void SaveSolutionUserSettings(SolutionInfo solutionInfo, Stream content);
    }
}
