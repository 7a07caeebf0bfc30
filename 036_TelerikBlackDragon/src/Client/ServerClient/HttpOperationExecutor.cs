/*
 * Turns a call recorded on a service contract into an HTTP request and passes it to a request
 * queue. RequestAsync builds the request from the captured method and arguments, then lets the
 * caller adjust it. It enqueues the request and disposes it after the queued task ends.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.ServerClient
{
    class HttpOperationExecutor<TServiceContract> : IOperationExecutor<TServiceContract>
    {
        private readonly IHttpRequestQueue requestQueue;

        internal HttpOperationExecutor(IHttpRequestQueue requestQueue)
        {
            this.requestQueue = requestQueue;
        }

        public Task<HttpResponseMessage> RequestAsync(Action<TServiceContract> serviceSetup, Action<HttpRequestMessage> requestSetup)
        {
            var runtimeOperationInfo = RuntimeOperationInfoBuilder.GetRuntimeOperationInfo(serviceSetup);
            var request = HttpRequestMessageCreator.CreateRequest(runtimeOperationInfo.MethodInfo, runtimeOperationInfo.Parameters);

            if (requestSetup != null)
            {
                requestSetup(request);
            }

            // The request is disposed only after the queue's task ends, so requestSetup must not
            // hold on to it beyond that point.
            return requestQueue.Enqueue(request).Finally(() =>
            {
                request.Dispose();
            }, false);
        }
    }
}
