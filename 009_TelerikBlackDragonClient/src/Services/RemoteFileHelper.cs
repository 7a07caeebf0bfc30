/*
 * Streams a remote file to disk while reporting progress as a percentage of the advertised size.
 * The client timeout is removed so that only the cancellation token bounds a long download. The
 * response completes once the headers are read, so the body is copied to the file as a stream
 * rather than buffered in memory first.
 */
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IRemoteFileHelper))]
    public class RemoteFileHelper : IRemoteFileHelper
    {
        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        public async Task DownloadFileAsync(Uri uri, string fileName, IProgress<Percentage> progress, CancellationToken cancellationToken)
        {
            using (var client = this.HttpClientFactory.CreateHttpClient())
            {
                client.Timeout = Timeouts.Infinite;
                var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                await response.EnsureSuccessStatusCode(string.Format("Unable to download resource {0}", uri));
                var contentLength = response.Content.Headers.ContentLength;

                // Without a Content-Length header, the progress cannot be expressed as a fraction
                // of the total, so a no-op reporter is used and the caller's progress gets no
                // updates from the copy.
                var totalProgress = contentLength.HasValue ? progress.Adapt(contentLength.Value) : Progress<long>.None;

                using (var contentStream = await response.Content.ReadAsStreamAsync())
                {
                    this.FileSystemHelper.EnsureFileExists(fileName);
                    using (var stream = this.FileSystemHelper.CreateFile(fileName))
                    {
                        await contentStream.CopyToAsync(stream, totalProgress, cancellationToken);
                    }
                }
            }
        }
    }
}
