/*
 * Gathers HTTP requests into one multipart/mixed POST and hands each caller the matching part of
 * the multipart reply. Enqueue resolves each request against the server base URI, tags it with a
 * new GUID Content-ID and returns a pending task registered under that ID. SendBatchAsync takes
 * the collected requests, sends them as one message through the inner request queue, and
 * OnBatchResponseReceived completes each pending task from the response part with the same
 * Content-ID. A failure while sending or parsing faults every task still registered and is
 * rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.ServerClient
{
    internal class HttpBatchOperationContext : IHttpBatchOperationContext, IHttpRequestQueue
    {
        private readonly IHttpRequestQueue requestQueue;
        private readonly Uri serverUri;
        /// <summary>
        /// Requests waiting for the batch; disposed by SendBatchAsync, so one context sends one
        /// batch.
        /// </summary>
        private readonly BlockingCollection<HttpRequestMessage> requests;
        /// <summary>
        /// Pending caller tasks keyed by Content-ID; entries are removed as their response parts
        /// arrive.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<HttpResponseMessage>> taskCompletionSources;

        public IProgress<Percentage> RequestProgress { get; set; }

        public IProgress<Percentage> ResponseProgress { get; set; }

        public HttpBatchOperationContext(IHttpRequestQueue requestQueue, Uri serverUri)
        {
            this.requestQueue = requestQueue;
            this.serverUri = serverUri;
            this.requests = new BlockingCollection<HttpRequestMessage>();
            this.taskCompletionSources = new ConcurrentDictionary<string, TaskCompletionSource<HttpResponseMessage>>();
        }

        public Task<HttpResponseMessage> Enqueue(HttpRequestMessage request)
        {
            var operationId = Guid.NewGuid().ToString();
            // A relative request URI is resolved against the server base; an absolute one is kept
            // as is.
            request.RequestUri = new Uri(this.serverUri, request.RequestUri);
            // This Content-ID is the only link between a request and its part in the batch
            // response.
            request.Headers.Add("Content-ID", operationId);
            this.requests.Add(request);
            var taskCompletionSource = new TaskCompletionSource<HttpResponseMessage>();
            this.taskCompletionSources.TryAdd(operationId, taskCompletionSource);
            return taskCompletionSource.Task;
        }

        public IOperationExecutor<TServiceContract> GetExecutor<TServiceContract>()
        {
            return new HttpOperationExecutor<TServiceContract>(this);
        }

        public async Task SendBatchAsync(bool isSequential)
        {
            var requestsArray = this.requests.ToArray();
            // After this, Enqueue throws ObjectDisposedException from BlockingCollection.Add.
            this.requests.Dispose();
            
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri("api/batch", UriKind.Relative));
            // bool.ToString sends "True" or "False".
            requestMessage.Headers.Add("X-Sequential-Batch", isSequential.ToString());
            requestMessage.Headers.Add("X-Transfer-Mode", "Stream");
            requestMessage.SetEgressProgress(this.RequestProgress);
            requestMessage.SetIngressProgress(this.ResponseProgress);
            // The batch gets no timeout of its own.
            requestMessage.SetTimeout(Timeouts.Infinite);
            // The batch counts as pure only if every inner request is; an empty batch counts as
            // pure because Any is false.
            requestMessage.SetIsPure(!requestsArray.Any(r => !r.GetIsPure()));

            var multipartContent = new MultipartContent("mixed");
            requestMessage.Content = multipartContent;

            foreach (var r in requestsArray)
            {
                multipartContent.Add(new HttpMessageContent(r));
            }

            HttpResponseMessage batchResponse = null;
            try
            {
                batchResponse = await this.requestQueue.Enqueue(requestMessage).OnDefaultScheduler();
                await this.OnBatchResponseReceived(batchResponse).OnDefaultScheduler();
            }
            catch (Exception ex)
            {
                // Entries removed before the failure were already completed; the rest receive the
                // same exception.
                foreach (var operationPair in this.taskCompletionSources)
                {
                    operationPair.Value.TrySetException(ex);
                }

                // A bare throw keeps the original stack trace for the caller of SendBatchAsync.
                throw;
            }
            finally
            {
                requestMessage.Dispose();
                if (batchResponse != null)
                {
                    batchResponse.Dispose();
                }
            }
        }

        private async Task OnBatchResponseReceived(HttpResponseMessage httpResponseMessage)
        {
            // Each response part is buffered to its own file in the temp folder instead of memory.
            var tempPath = System.IO.Path.GetTempPath();
            var streamProvider = new MultipartFileStreamProvider(tempPath);
            var multipart = await httpResponseMessage.Content.ReadAsMultipartAsync(streamProvider).OnDefaultScheduler();

            // Disposing the parsed parts closes their file streams so the files can be reopened
            // below.
            foreach (var content in multipart.Contents)
            {
                content.Dispose();
            }

            foreach (var fileData in streamProvider.FileData)
            {
                var localFilePath = System.IO.Path.Combine(tempPath, fileData.LocalFileName);
                // DeleteOnClose removes the temp file once the caller disposes the response
                // content built on this stream.
                var multipartContent = new StreamContent(new System.IO.FileStream(localFilePath, 
                    System.IO.FileMode.Open, 
                    System.IO.FileAccess.Read, 
                    System.IO.FileShare.Read, 
                    512, 
                    System.IO.FileOptions.DeleteOnClose));

                // The file holds only the part body, so its headers, including the content type
                // that ReadAsHttpResponseMessageAsync checks, are copied back.
                foreach (var header in fileData.Headers)
                {
                    multipartContent.Headers.Add(header.Key, header.Value);
                }

                var httpResponse = await multipartContent.ReadAsHttpResponseMessageAsync().OnDefaultScheduler();
                // Single throws when the part has no Content-ID or more than one.
                var operationId = httpResponse.Headers.GetValues("Content-ID").Single();
                TaskCompletionSource<HttpResponseMessage> taskCompletionSource;
                // An unknown or already completed ID throws here; SendBatchAsync then faults the
                // remaining tasks.
                if (!this.taskCompletionSources.TryRemove(operationId, out taskCompletionSource))
                {
                    throw new InvalidOperationException("Operation should never be removed before the response is back");
                }

                taskCompletionSource.TrySetResult(httpResponse);
            }
        }
    }
}
