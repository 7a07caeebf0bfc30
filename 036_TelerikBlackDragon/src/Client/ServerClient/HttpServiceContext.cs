/*
 * Sends the application's HTTP requests through one shared HttpClient and reports each outcome
 * through the RequestCompleted and RequestError events. The client's pipeline shares the cookie
 * container, accepts compressed responses, reports progress, and enforces a timeout per request.
 * It can also switch methods to POST with an override header. Requests marked pure are sent at
 * once. Every other request waits in a WorkQueue whose callback is ProcessRequestAsync. Auto-batch
 * contexts are cached by key until they dispatch. On application exit the context hands back tasks
 * for the queue's current work and every cached batch, so the exit can wait for them.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.ServerClient.Duplex;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Configuration;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Formatting;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.ServerClient
{
    [Export(typeof(IHttpServiceContext))]
    class HttpServiceContext : IHttpServiceContext, IHttpOperationContext, IHttpRequestQueue, IDisposable
    {
        /// <summary>
        /// Holds the requests that are not pure; the queue calls ProcessRequestAsync for each one.
        /// </summary>
        readonly WorkQueue<DeferredRequest> queue;
        /// <summary>
        /// The Lazy wrapper gives concurrent callers for one key a shared context, and an entry is
        /// removed once its context dispatches.
        /// </summary>
        readonly ConcurrentDictionary<object, Lazy<TimedAutoBatchContext>> autoBatchContexts;
        readonly HttpClient httpClient;

        [Import]
        public ICompositionService CompositionService { get; set; }

        internal Uri BaseAddress
        {
            get { return httpClient.BaseAddress; }
        }

        public event EventHandler<HttpRequestEventArgs> RequestCompleted;

        public event EventHandler<HttpRequestErrorEventArgs> RequestError;

        [ImportingConstructor]
        public HttpServiceContext(IHttpClientFactory httpClientFactory, ICookieManager cookieManager, IConfigurationService configurationService, IApplicationService applicationService)
        {
            queue = new WorkQueue<DeferredRequest>(ProcessRequestAsync);

            autoBatchContexts = new ConcurrentDictionary<object, Lazy<TimedAutoBatchContext>>();

            httpClient = httpClientFactory.CreateHttpClient(
                handler =>
                {
                    handler.CookieContainer = cookieManager.Cookies;
                    handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                },
                new ProgressHandler(),
                new MethodOverrideHandler(),
                new TimeoutHandler());

            var serverAddress = configurationService.GeneralSection.ServerAddress;

            if (!serverAddress.EndsWith("/"))
                serverAddress += "/";

            httpClient.BaseAddress = new Uri(serverAddress);

            // Timeouts are enforced per request by TimeoutHandler, so the client's own limit is
            // disabled; otherwise HttpClient's default would cut off longer requests.
            httpClient.Timeout = Timeouts.Infinite;

            applicationService.Exited += OnApplicationServiceExited;
        }

        void OnApplicationServiceExited(object sender, ApplicationExitedEventArgs args)
        {
            // The read lock is held across the IsProcessing check and the WorkComplete
            // subscription, so both see the same queue state.
            queue.Locker.EnterReadLock();

            try
            {
                if (queue.IsProcessing)
                {
                    var tcs = new TaskCompletionSource();

                    EventHandler handler = (o, e) => tcs.SetResult();

                    // The handler runs once and then unsubscribes; completing tcs lets the exit
                    // stop waiting once the current work finishes.
                    EventHelper.HandleOnce(handler, h => queue.WorkComplete += h, h => queue.WorkComplete -= h);

                    args.AddAwaitTask(tcs.Task);
                }
            }
            finally
            {
                queue.Locker.ExitReadLock();
            }

            // Reading Value creates any context whose Lazy has not run yet, and each context's
            // Task is added for the exit to await.
            foreach (var context in autoBatchContexts.Values.Select(v => v.Value))
            {
                args.AddAwaitTask(context.Task);
            }
        }

        public IOperationExecutor<TServiceContract> GetExecutor<TServiceContract>()
        {
            // A new executor is created on each call, and every executor enqueues through this
            // context.
            return new HttpOperationExecutor<TServiceContract>(this);
        }

        public IDuplexOperationExecutor<TServiceContract> GetDuplexExecutor<TServiceContract>()
        {
            var executor = new DuplexOperationExecutor<TServiceContract>();

            // The duplex executor gets its imports from the same composition service as this
            // context.
            AttributedModelServices.SatisfyImportsOnce(CompositionService, executor);

            return executor;
        }

        public IHttpBatchOperationContext CreateBatchContext()
        {
            return new HttpBatchOperationContext(this, httpClient.BaseAddress);
        }

        public IAutoBatchContext GetAutoBatchContext(object key)
        {
            return autoBatchContexts.GetOrAddSafe(key, CreateAutoBatchContext);
        }

        private TimedAutoBatchContext CreateAutoBatchContext(object key)
        {
            var context = new TimedAutoBatchContext(key, this);

            context.Dispatched += OnTimedAutoBatchContextDispatched;

            return context;
        }

        /// <summary>
        /// Removing the entry means the next GetAutoBatchContext call for the same key creates a
        /// fresh context instead of returning one that has already dispatched.
        /// </summary>
        private void OnTimedAutoBatchContextDispatched(object sender, EventArgs e)
        {
            var context = (TimedAutoBatchContext)sender;

            context.Dispatched -= OnTimedAutoBatchContextDispatched;

            Lazy<TimedAutoBatchContext> existingContext;

            autoBatchContexts.TryRemove(context.Key, out existingContext);
        }

        public void Dispose()
        {
            queue.Dispose();
            httpClient.Dispose();
        }

        public Task<HttpResponseMessage> Enqueue(HttpRequestMessage request)
        {
            var work = new DeferredRequest(request);

            // Pure requests skip the queue and start sending immediately; the task they return is
            // not awaited here, because the caller observes the result through work.Task.
            if (request.GetIsPure())
            {
                ProcessRequestAsync(work);
            }
            else
            {
                queue.Enqueue(work);
            }

            return work.Task;
        }

        async Task ProcessRequestAsync(DeferredRequest request)
        {
            await ProcessRequestAsync(request, SendRequestAsync);
        }

        /// <summary>
        /// Every path completes deferredRequest, with the response or with the exception.
        /// Non-success status codes do not throw here; they are classified below and then returned
        /// as normal responses.
        /// </summary>
        internal async Task ProcessRequestAsync(DeferredRequest deferredRequest, Func<HttpRequestMessage, Task<HttpResponseMessage>> sender)
        {
            var request = deferredRequest.Message;

            try
            {
                var response = await sender(request).OnDefaultScheduler();

                // A failed status whose content type is WelmelinException still counts as
                // completed, leaving the caller to read the server error. Any other failure raises
                // RequestError. In both cases the response is returned to the caller.
                if (!response.IsSuccessStatusCode)
                {
                    if (response.Content == null || !KnownMediaTypes.WelmelinException.Equals(response.Content.Headers.ContentType))
                    {
                        RaiseRequestError(request, response, new HttpRequestExtendedException(response));
                    }
                    else
                    {
                        RaiseRequestCompleted(request, response);
                    }
                }
                else
                {
                    RaiseRequestCompleted(request, response);
                }

                deferredRequest.SetResult(response);
            }
            catch (Exception e)
            {
                // Send failures, including the TimeoutException from TimeoutHandler, are reported
                // with a null response before the caller's task faults.
                RaiseRequestError(request, null, e);

                deferredRequest.SetException(e);
            }
        }

        private void RaiseRequestCompleted(HttpRequestMessage request, HttpResponseMessage response)
        {
            // Copying the delegate first means a handler unsubscribing between the null check and
            // the call cannot cause a null invocation.
            var handler = RequestCompleted;
            if (handler != null)
            {
                handler(this, new HttpRequestEventArgs(request, response));
            }
        }

        private void RaiseRequestError(HttpRequestMessage request, HttpResponseMessage response, Exception error)
        {
            var handler = RequestError;
            if (handler != null)
            {
                handler(this, new HttpRequestErrorEventArgs(request, response, error));
            }
        }

        /// <summary>
        /// Sends requests unchanged until one gets a 405 response. That request is then resent, and
        /// from then on any method other than GET or POST goes out as POST, with the real method in
        /// X-HTTP-Method-Override. For example, a DELETE answered with 405 is retried as a POST
        /// carrying "DELETE". The flag lives on the handler instance and is never reset, so the
        /// switch applies to all later requests on this client.
        /// </summary>
        private class MethodOverrideHandler : DelegatingHandler
        {
            private bool isOverriding;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (isOverriding)
                {
                    if (request.Method != HttpMethod.Get && request.Method != HttpMethod.Post)
                    {
                        request.Headers.Add("X-HTTP-Method-Override", request.Method.ToString());
                        request.Method = HttpMethod.Post;
                    }

                    return base.SendAsync(request, cancellationToken);
                }

                return base.SendAsync(request, cancellationToken).ContinueSynchronouslyWith(t =>
                {
                    if (t.Result.StatusCode == HttpStatusCode.MethodNotAllowed)
                    {
                        isOverriding = true;

                        // Because isOverriding is now true, the recursive call takes the override
                        // branch and does not loop on another 405.
                        return SendAsync(request, cancellationToken);
                    }

                    return TaskCompletionSource.New(t.Result);
                }).Unwrap();
            }
        }

        private class ProgressHandler : ProgressMessageHandler
        {
            internal ProgressHandler()
            {
                // ProgressMessageHandler only tracks progress while its events have subscribers,
                // so empty handlers are attached to keep the overrides below running.
                EventHandler<HttpProgressEventArgs> empty = (o, e) => { };
                HttpSendProgress += empty;
                HttpReceiveProgress += empty;
            }

            /// <summary>
            /// The percentage is forwarded to the reporter stored on the request itself; requests
            /// without one are ignored.
            /// </summary>
            protected override void OnHttpRequestProgress(HttpRequestMessage request, HttpProgressEventArgs e)
            {
                var egressProgress = request.GetEgressProgress();
                if (egressProgress != null)
                {
                    egressProgress.Report(e.ProgressPercentage);
                }
            }

            protected override void OnHttpResponseProgress(HttpRequestMessage request, HttpProgressEventArgs e)
            {
                var ingressProgress = request.GetIngressProgress();
                if (ingressProgress != null)
                {
                    ingressProgress.Report(e.ProgressPercentage);
                }
            }
        }

        private class TimeoutHandler : DelegatingHandler
        {
            /// <summary>
            /// The timeout comes from the request, or from Timeouts.Default if none is set.
            /// Infinite sends with no timer. Any other value arms a one-shot timer that cancels a
            /// token linked to the caller's token. For example, a 30-second timeout fires at 30000
            /// ms, and the resulting TaskCanceledException is rethrown as TimeoutException.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                TimeSpan effectiveTimeout;

                if (!request.TryGetTimeout(out effectiveTimeout))
                {
                    effectiveTimeout = Timeouts.Default;
                }

                if (effectiveTimeout == Timeouts.Infinite)
                {
                    return await base.SendAsync(request, cancellationToken);
                }

                var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                // The Timeout.Infinite period makes the timer fire only once; the due time is the
                // timeout truncated to whole milliseconds.
                var timer = new Timer(TimerCallback, cts, (int)effectiveTimeout.TotalMilliseconds, Timeout.Infinite);

                try
                {
                    return await base.SendAsync(request, cts.Token);
                }
                catch (TaskCanceledException)
                {
                    if (cts.Token.IsCancellationRequested)
                    {
                        throw new TimeoutException();
                    }

                    // A cancellation not seen on the linked token is rethrown unchanged.
                    throw;
                }
                finally
                {
                    // Disposal here can race with the timer firing, which is why TimerCallback
                    // swallows ObjectDisposedException.
                    cts.Dispose();
                    timer.Dispose();
                }
            }

            private void TimerCallback(object token)
            {
                try
                {
                    var cts = (CancellationTokenSource)token;
                    cts.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private Task<HttpResponseMessage> SendRequestAsync(HttpRequestMessage r)
        {
            // ResponseHeadersRead completes the task once the headers arrive, leaving the body to
            // be streamed when it is read rather than buffered first.
            return httpClient.SendAsync(r, HttpCompletionOption.ResponseHeadersRead);
        }
    }
}
