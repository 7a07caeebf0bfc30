/*
 * Extension methods that turn a contract-setup delegate into an HTTP request on an
 * IOperationExecutor and then deal with the response. The ExecuteAsync overloads all go through
 * RequestAsyncCore, which turns any non-success status into a thrown exception. Those without a
 * result dispose the response at once. Those with a result go through RequestAndParseAsync, which
 * parses the body and then controls when the response is disposed.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System;
    using System.ComponentModel;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Common;
    using Common.Helpers;
    using Common.ServiceModel.Http;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class OperationExecutorExtensions
    {
        /// <summary>
        /// Passes null as the request setup, so the request is sent without any extra changes to
        /// the HttpRequestMessage.
        /// </summary>
        public static Task<HttpResponseMessage> RequestAsync<TServiceContract>(
            this IOperationExecutor<TServiceContract> executor,
            Action<TServiceContract> serviceSetup)
        {
            return executor.RequestAsync(serviceSetup, null);
        }

        public static Task<HttpResponseMessage> PreviewAsync<TServiceContract>(
            this IOperationExecutor<TServiceContract> executor,
            Action<TServiceContract> serviceSetup, Action<HttpRequestMessage> requestSetup)
        {
            // Delegate combination runs this handler before requestSetup, so requestSetup already
            // sees HEAD. If requestSetup is null, the combined delegate is just this handler.
            // Argument.Assert stops any non-GET request from being changed.
            Action<HttpRequestMessage> makeRequestPreviewable = httpRequestMessage =>
            {
                Argument.Assert(
                    httpRequestMessage.Method == HttpMethod.Get,
                    "Only GET requests can be changed to HEAD");

                httpRequestMessage.Method = HttpMethod.Head;
            };

            return executor.RequestAsync(serviceSetup, makeRequestPreviewable + requestSetup);
        }

        public static async Task ExecuteAsync<TServiceContract>(
            this IOperationExecutor<TServiceContract> executor,
            Action<TServiceContract> serviceSetup)
        {
            // The empty using block disposes the successful response straight away; only the
            // status check in RequestAsyncCore matters here.
            using (await executor.RequestAsyncCore(serviceSetup).OnDefaultScheduler()) { }
        }

        public static async Task ExecuteAsync<TServiceContract>(
            this IOperationExecutor<TServiceContract> executor,
            Func<TServiceContract, Task> serviceSetup)
        {
            // The lambda adapts the Func to the Action that RequestAsyncCore accepts, so both
            // overloads share one request path.
            using (
                await executor.RequestAsyncCore(s => serviceSetup(s)).OnDefaultScheduler())
            { }
        }

        public static Task<TResult> ExecuteAsync<TServiceContract, TResult>(
            this IOperationExecutor<TServiceContract> executor,
            Func<TServiceContract, TResult> serviceSetup)
        {
            // Wrapping in a lambda lets the value-returning setup be passed where an Action is
            // expected; the result comes from the parsed response body instead.
            return executor.RequestAndParseAsync<TServiceContract, TResult>(s => serviceSetup(s));
        }

        public static Task<TResult> ExecuteAsync<TServiceContract, TResult>(
            this IOperationExecutor<TServiceContract> executor,
            Func<TServiceContract, Task<TResult>> serviceSetup)
        {
            return executor.RequestAndParseAsync<TServiceContract, TResult>(s => serviceSetup(s));
        }

        private static async Task<HttpResponseMessage> RequestAsyncCore<TServiceContract>(
            this IOperationExecutor<TServiceContract> executor, Action<TServiceContract> serviceSetup)
        {
            var response = await executor.RequestAsync(serviceSetup).OnDefaultScheduler();
            // Any non-success status becomes an exception, so callers of this method only ever
            // receive successful responses; the failed response is disposed, freeing its connection.
            if (!response.IsSuccessStatusCode)
            {
                using (response)
                {
                    throw await response.AsExceptionAsync().OnDefaultScheduler();
                }
            }

            return response;
        }

        private static async Task<TResult> RequestAndParseAsync<TServiceContract, TResult>(
            this IOperationExecutor<TServiceContract> executor, Action<TServiceContract> serviceSetup)
        {
            HttpResponseMessage response = null;
            EventHandler disposeHandler = null;
            Action<EventHandler> attachAction = null, detachAction = null;

            response = await executor.RequestAsyncCore(serviceSetup).OnDefaultScheduler();

            var parsedResult = await response.Content.ReadAsAsync<TResult>(
                HttpRequestMessageCreator.MediaTypeFormatters).OnDefaultScheduler();

            // A result that implements IDeferredDispose keeps the response alive past this method.
            // Its DisposeRequested event is handled through EventHelper.HandleOnce with matching
            // attach and detach actions, and that handler disposes the response. Any other result
            // lets the response be disposed right after parsing.
            var deferredDispose = parsedResult as IDeferredDispose;
            if (deferredDispose != null)
            {
                disposeHandler = (s, e) =>
                {
                    response.Dispose();
                };
                attachAction = handler => deferredDispose.DisposeRequested += handler;
                detachAction = handler => deferredDispose.DisposeRequested -= handler;

                EventHelper.HandleOnce(disposeHandler, attachAction, detachAction);
            }
            else
            {
                response.Dispose();
            }

            return parsedResult;
        }
    }
}
