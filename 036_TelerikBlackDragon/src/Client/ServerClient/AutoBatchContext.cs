/*
 * Collects HTTP requests into a tree of contexts so they can be sent together as one batch. Each
 * context keeps its own pending requests and the child contexts made through GetAutoBatchContext,
 * in the order they were created. Executors returned by GetExecutor call OnExecuteRequested before
 * each operation, and that notice passes up through the parents while the context is still open.
 * GetRequests closes a context and its whole subtree and returns their requests depth-first.
 * Requests that arrive after that are passed up the parent chain through
 * ProcessReceivedRequestAfterBatchDispatch.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    internal class AutoBatchContext : IAutoBatchContext, IHttpOperationContext, IHttpRequestQueue
    {
        /// <summary>
        /// Guards requests and requestsEnqueueCompleted. Disposal uses its own disposeLock, so
        /// Dispose never takes the lock that Enqueue holds.
        /// </summary>
        private readonly object objLock = new object();
        private readonly object disposeLock = new object();

        private readonly ConcurrentDictionary<object, Lazy<AutoBatchContext>> contexts;
        /// <summary>
        /// Holds the children in the order CreateChildContext added them, and GetRequests walks
        /// them in that order. Once GetRequests has called CompleteAdding, a further Add throws
        /// InvalidOperationException, so children can only be created before the batch is
        /// collected.
        /// </summary>
        private readonly BlockingCollection<AutoBatchContext> orderedContexts;
        private readonly List<DeferredRequest> requests;
        private readonly object key;
        private readonly AutoBatchContext parent;
        private bool requestsEnqueueCompleted;
        private bool disposed;

        /// <summary>
        /// Gets the key that uniquely identifies this context.
        /// </summary>
        public object Key
        {
            get { return this.key; }
        }

        internal AutoBatchContext(object key, AutoBatchContext parent)
        {
            this.key = key;
            this.parent = parent;

            this.contexts = new ConcurrentDictionary<object, Lazy<AutoBatchContext>>();
            this.orderedContexts = new BlockingCollection<AutoBatchContext>();
            this.requests = new List<DeferredRequest>();
        }

        /// <summary>
        /// Gets the child auto-batch context associated with the given key.
        /// </summary>
        public IAutoBatchContext GetAutoBatchContext(object key)
        {
            // CreateChildContext is the factory used when the key is missing, and the dictionary
            // stores Lazy wrappers around the children.
            return this.contexts.GetOrAddSafe(key, this.CreateChildContext);
        }

        /// <summary>
        /// Gets the operation executor used for enqueueing operations
        /// in the context.
        /// </summary>
        public IOperationExecutor<TServiceContract> GetExecutor<TServiceContract>()
        {
            // Each RequestAsync on the returned executor first runs OnExecuteRequested and then
            // calls an HttpOperationExecutor that is built over this context.
            return new NotifyingOperationExecutor<TServiceContract>(new HttpOperationExecutor<TServiceContract>(this), this.OnExecuteRequested);
        }

        public Task<HttpResponseMessage> Enqueue(HttpRequestMessage request)
        {
            // The caller awaits the Task of this DeferredRequest. It completes only when the code
            // that drains GetRequests sets a result on it.
            var req = new DeferredRequest(request);
            lock (this.objLock)
            {
                // The flag is checked under the same lock that GetRequests uses to set it. A
                // request therefore either lands in the list before dispatch or is routed as a
                // late request, and cannot slip in after the list was read.
                if (this.requestsEnqueueCompleted)
                {
                    return ProcessReceivedRequestAfterBatchDispatch(request);
                }
                this.requests.Add(req);
            }

            return req.Task;
        }

        protected virtual void OnExecuteRequested()
        {
            lock (this.objLock)
            {
                if (this.requestsEnqueueCompleted)
                {
                    return;
                }
            }

            // An open context passes the notification to its parent. A closed context stops it
            // here.
            this.parent.OnExecuteRequested();
        }

        protected virtual Task<HttpResponseMessage> ProcessReceivedRequestAfterBatchDispatch(HttpRequestMessage request)
        {
            // Hands a late request to the parent, so it travels up the chain of contexts.
            return this.parent.ProcessReceivedRequestAfterBatchDispatch(request);
        }

        protected IEnumerable<DeferredRequest> GetRequests()
        {
            lock (this.objLock)
            {
                // From here on, Enqueue no longer adds to requests, which is why the list is read
                // below without holding the lock.
                this.requestsEnqueueCompleted = true;
            }

            this.orderedContexts.CompleteAdding();
            // This context's own requests come first, then each child's requests, recursively. For
            // example, a root holding A and B with one child holding C yields A, B, C. ToArray
            // runs the recursive walk at once instead of deferring it until the result is
            // enumerated.
            return this.requests.Concat(this.orderedContexts.SelectMany(c => c.GetRequests())).ToArray();
        }

        protected virtual void Dispose()
        {
            lock (this.disposeLock)
            {
                if (this.disposed)
                {
                    return;
                }

                // Children are disposed before the collection that holds them. The disposed flag
                // makes any later call return straight away.
                foreach (var ctx in this.orderedContexts)
                {
                    ctx.Dispose();
                }

                this.orderedContexts.Dispose();
                this.disposed = true;
            }
        }

        private AutoBatchContext CreateChildContext(object key)
        {
            var result = new AutoBatchContext(key, this);
            // The order of registration here decides where this child's requests appear in the
            // result of GetRequests.
            this.orderedContexts.Add(result);
            return result;
        }

        private class NotifyingOperationExecutor<TServiceContract> : IOperationExecutor<TServiceContract>
        {
            private readonly IOperationExecutor<TServiceContract> innerExecutor;
            private readonly Action notify;

            internal NotifyingOperationExecutor(IOperationExecutor<TServiceContract> innerExecutor, Action notify)
            {
                this.innerExecutor = innerExecutor;
                this.notify = notify;
            }

            public Task<HttpResponseMessage> RequestAsync(Action<TServiceContract> serviceSetup, Action<HttpRequestMessage> requestSetup)
            {
                // The notification runs before the inner executor is called for the operation.
                this.notify();
                return this.innerExecutor.RequestAsync(serviceSetup, requestSetup);
            }
        }
    }
}
