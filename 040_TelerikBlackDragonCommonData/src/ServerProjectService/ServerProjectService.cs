/*
 * Declares the application-scoped build route, where a POST with BuildRequestData in the body
 * returns BuildResultData, along with two parameter-name constants.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.ServerProjectService
{
    public static class ProjectServiceConstants
    {
        public const string ExpansionDataParameterName = "expansionData";
        public const string AppIdParameterName = "appId";
    }

    [AppRoute("build")]
    public interface IApplicationBuildServiceContract
    {
        /// <summary>
        /// The timeout works out to 15 * 60 = 900 in the attribute's unit.
        /// </summary>
        [Route("{projectName}"), HttpMethod("POST"), RequestHeader("X-Welmelin-SolutionSpace"), Timeout(15 * 60)]
        Task<BuildResultData> BuildProject(ApplicationProjectInfo appInfo, [FromBody]BuildRequestData buildRequest);
    }
}
