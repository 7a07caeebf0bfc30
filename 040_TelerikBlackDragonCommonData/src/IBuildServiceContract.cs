/*
 * Declares the build endpoint, a POST per solution and project with BuildRequestData in the body
 * and a Timeout attribute of 900.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [Route("build")]
    public interface IBuildServiceContract
    {
        [Route("{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Timeout(900)]
        [HttpMethod("POST")]
        Task<BuildResultData> BuildProject(ProjectInfo project,[FromBody]BuildRequestData buildRequest);
    }
}
