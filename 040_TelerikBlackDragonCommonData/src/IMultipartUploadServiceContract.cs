/*
 * Chunked upload under the upload route. All three steps use the same catch-all path: InitUpload,
 * then UploadChunk bodies, then CompleteUpload with the original file's hash.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.IO;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [Route("upload")]
    public interface IMultipartUploadServiceContract
    {
        [Route("{*path}")]
        [HttpMethod("POST")]
        void InitUpload(string path);

        /// <summary>
        /// Only the chunk step is asynchronous and carries a 600 timeout.
        /// </summary>
        [Route("{*path}")]
        [Timeout(600)]
        [HttpMethod("PUT")]
        [Pure]
        Task UploadChunk(string path, [FromBody]Stream content);

        [Route("complete/{*path}")]
        [HttpMethod("POST")]
        void CompleteUpload(string path, [FromQuery]string originalFileHash);
    }
}
