/*
 * Operations on an application's files. Every method takes ApplicationInfo, sends the solution
 * space header and routes by a catch-all path under the files app route. Only the declared verb
 * tells them apart: reads declare none, saves use POST, and removal uses DELETE. The custom verbs
 * MKDIR, MOVE and COPY handle directory creation, moves and copies.
 */
namespace Telerik.BlackDragon.Common.Data.FileSystemService
{
    using System.IO;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [AppRoute("files")]
    public interface IApplicationFileSystemServiceContract
    {
        [AllowExpiredTenantAccess]
        [Route("{*path}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        Stream GetFile(ApplicationInfo appInfo, string path);

        [NoTimeout]
        [AllowExpiredTenantAccess]
        [HttpMethod("POST")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("{*path}")]
        void Save(ApplicationInfo appInfo, string path, Stream content);

        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [HttpMethod("MKDIR")]
        [Route("{*path}")]
        void CreateDirectory(ApplicationInfo appInfo, string path);

        [Route("{*path}")]
        [HttpMethod("DELETE")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void Remove(ApplicationInfo appInfo, string path);

        /// <summary>
        /// Both the destination application id and the new path go in the body, so a file can move
        /// into another application.
        /// </summary>
        [Route("{*path}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [HttpMethod("MOVE")]
        void Rename(ApplicationInfo appInfo, string path, [FromBody]string destinationAppId, [FromBody]string newPath);

        [Route("{*path}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [HttpMethod("COPY")]
        void Copy(ApplicationInfo appInfo, string path, [FromBody]string destinationAppId, [FromBody]string destination);
    }
}
