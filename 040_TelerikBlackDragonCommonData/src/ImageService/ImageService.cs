/*
 * Declares image contracts: resizing an image file within a solution or application, and
 * generating images from one uploaded image, either for a named project as a list of strings or as
 * a standalone archive stream. IPlatformImageDefinition groups the icon, splash-screen and
 * nine-patch definitions for one device platform.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.ImageService
{
    public interface IPlatformImageDefinition
    {
        Telerik.BlackDragon.Common.Data.MobileService.DevicePlatform Platform { get; }

        IEnumerable<ImageDefinition> Icons { get; }
        IEnumerable<ImageDefinition> SplashScreens { get; }
        IEnumerable<ImageDefinition> NinePatch { get; }
    }

    [Route("images")]
    public interface IImageServiceContract
    {
        [Route("resize/{solutionName}/{*path}"), RequestHeader("X-Welmelin-SolutionSpace")]
        void ResizeImage(SolutionInfo solutionInfo, string path, Size size);

        /// <summary>
        /// The nullable ImageType lets a caller leave type out of the query.
        /// </summary>
        [Route("generate/{solutionName}/{projectName}"), HttpMethod("POST"), RequestHeader("X-Welmelin-SolutionSpace"), NoTimeout, AllowExpiredTenantAccess]
        Task<IEnumerable<string>> Generate(ProjectInfo projectInfo, Stream image, [FromQuery]ImageType? type);

        /// <summary>
        /// GenerateArchive needs no solution, project or solution-space header, so it works on the
        /// uploaded image alone.
        /// </summary>
        [Route("generate"), HttpMethod("POST"), NoTimeout, AllowExpiredTenantAccess]
        Task<Stream> GenerateArchive(Stream image, [FromQuery]ImageType? type);
    }

    [AppRoute("images")]
    public interface IApplicationImageServiceContract
    {
        [Route("resize/{*path}"), RequestHeader("X-Welmelin-SolutionSpace")]
        void ResizeImage(ApplicationInfo appInfo, string path, Size size);

        [Route("generate/{projectName}"), HttpMethod("POST"), RequestHeader("X-Welmelin-SolutionSpace"), NoTimeout, AllowExpiredTenantAccess]
        Task<IEnumerable<string>> Generate(ApplicationProjectInfo projectInfo, Stream image, [FromQuery]ImageType? type);
    }
}
