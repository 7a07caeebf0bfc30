/*
 * An auto-batching context that waits for a pause in requests. Each execute request restarts a 200
 * ms one-shot timer, so requests keep collecting until 200 ms pass with no new one. Deferred
 * requests are replayed into a new HttpBatchOperationContext and sent as one sequential batch
 * whose errors are swallowed. Requests that arrive after dispatch wait on a completion source and
 * are then sent one by one through the service context. CompleteBatch releases those waiting
 * requests and disposes the context and its timer.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.ServerClient
{
    internal partial class TimedAutoBatchContext : AutoBatchContext
    {
        /// <summary>
        /// Completed by CompleteBatch; both the Task property and late requests wait on it.
        /// </summary>
        private readonly TaskCompletionSource tcs;
        private readonly Timer timer;
        private readonly HttpServiceContext httpServiceContext;
        private EventHandler dispatched;

        /// <summary>
        /// Lock-free add and remove: the CompareExchange is retried until no other thread has
        /// changed the delegate between the read and the swap.
        /// </summary>
        internal event EventHandler Dispatched
        {
            add
            {
                var handler = this.dispatched;
                EventHandler currentHandler;
                do
                {
                    currentHandler = handler;
                    var newHandler = (EventHandler)Delegate.Combine(currentHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dispatched, newHandler, currentHandler);
                }
                while (handler != currentHandler);
            }
            remove
            {
                var handler = this.dispatched;
                EventHandler currentHandler;
                do
                {
                    currentHandler = handler;
                    var newHandler = (EventHandler)Delegate.Remove(currentHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.dispatched, newHandler, currentHandler);
                }
                while (handler != currentHandler);
            }
        }

        internal Task Task
        {
            get { return this.tcs.Task; }
        }

        internal TimedAutoBatchContext(object key, HttpServiceContext serviceContext)
            : base(key, null)
        {
            this.httpServiceContext = serviceContext;

            this.tcs = new TaskCompletionSource();
            // With AutoReset off, the timer fires once per restart, not every 200 ms.
            this.timer = new Timer(200) { AutoReset = false };
            this.timer.Elapsed += OnTimerElapsed;
        }

        protected override System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> ProcessReceivedRequestAfterBatchDispatch(System.Net.Http.HttpRequestMessage request)
        {
            // Late requests are queued only after the batch completes. Unwrap turns the nested
            // task into the response task.
            var task = tcs.Task
                    .ContinueOnDefaultSchedulerWith(t => this.httpServiceContext.Enqueue(request))
                    .Unwrap();
            return task;
        }

        private Task SendRequestsInBatch(System.Collections.Generic.IEnumerable<DeferredRequest> requests)
        {
            var httpBatchServiceContext = new HttpBatchOperationContext(this.httpServiceContext, this.httpServiceContext.BaseAddress);

            foreach (var deferredRequest in requests)
            {
                // Each deferred request is handed to the batch context's Enqueue, so it joins the
                // batch instead of being sent alone.
                this.httpServiceContext.ProcessRequestAsync(deferredRequest, httpBatchServiceContext.Enqueue);
            }

            // true asks for sequential sending. IgnoreExceptions keeps a failed batch from
            // faulting the returned task.
            var task = httpBatchServiceContext
                                .SendBatchAsync(true)
                                .IgnoreExceptions();
            return task;
        }

        protected override void Dispose()
        {
            base.Dispose();
            this.timer.Dispose();
        }

        protected override void OnExecuteRequested()
        {
            // Stop then Start resets the countdown: requests at 0 ms and 150 ms dispatch at 350
            // ms.
            this.timer.Stop();
            this.timer.Start();
        }

        private void RaiseDispatched()
        {
            // The field is copied first so that removing the last handler between the check and
            // the call cannot cause a null call.
            var handler = this.dispatched;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void CompleteBatch()
        {
            // The result is set first so that waiting late requests go on before the context is
            // disposed.
            this.tcs.SetResult();
            this.Dispose();
        }
    }
}
