/*
 * Routes file operations on a solution's tree over HTTP: reading, saving, creating directories,
 * deleting, moving and copying. Most routes take the solution name from the URL and the solution
 * space from a request header, while GetFile carries the solution space name and the solution name
 * in its path.
 */
using System.IO;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.FileSystemService
{
    [Route("filesystem")]
    public interface IFileSystemServiceContract
    {
        /// <summary>
        /// The {*path} segment is a catch-all, so a nested path such as a/b/c.js reaches the path
        /// parameter whole.
        /// </summary>
        [Route("raw/{solutionName}/{*path}"), AllowExpiredTenantAccess]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Stream GetContent(SolutionInfo solutionInfo, string path);

        [Route("file/{solutionSpaceName}/{solutionName}/{*path}"), AllowExpiredTenantAccess]
        Stream GetFile(string solutionSpaceName, string solutionName, string path);

        [Route("{solutionName}/{*path}"), AllowExpiredTenantAccess]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout, HttpMethod("POST")]
        void Save(SolutionInfo solutionInfo, string path, Stream content);

        [Route("{solutionName}/{*path}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("MKDIR")]
        void CreateDirectory(SolutionInfo solutionInfo, string path);

        [Route("{solutionName}/{*path}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("DELETE")]
        void Remove(SolutionInfo solutionInfo, string path);

        /// <summary>
        /// Move and Copy are custom verbs on the same route as Save, CreateDirectory and Remove, so
        /// the verb alone picks the operation; both targets arrive in the body.
        /// </summary>
        [Route("{solutionName}/{*path}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("Move")]
        void Rename(SolutionInfo solutionInfo, string path, [FromBody]string newSolutionName, [FromBody]string newPath);

        [Route("{solutionName}/{*path}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("Copy")]
        void Copy(SolutionInfo solutionInfo, string path, [FromBody]string destinationSolutionName, [FromBody]string destination);
    }
}
