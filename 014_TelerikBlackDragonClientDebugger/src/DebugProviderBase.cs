/*
 * Matches outgoing debugger requests to their replies by integer id. A subclass gets an id from
 * GetNextRequestId and sends its text with SendRequestAsync, which registers a pending completion
 * source under that id and waits on it. When the subclass's OnMessageReceived parses a reply, it
 * calls OnRequestCompleted or OnRequestFailed with the same id to finish or fail the waiting task.
 * Incoming text arrives through the connection's MessageReceived event, which the constructor
 * subscribes to. Pending entries sit in a concurrent dictionary, so sends and replies may run on
 * different threads.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using Mobile.WebInspector;
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    internal abstract class DebugProviderBase
    {
        private readonly IConnection connection;
        /// <summary>
        /// Pending requests keyed by id. An entry exists from registration until the matching
        /// completion or failure removes it.
        /// </summary>
        private readonly ConcurrentDictionary<int, TaskCompletionSource<object>> requests;

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Likely to grow.")]
        protected abstract void OnMessageReceived(string message);
        
        protected DebugProviderBase(IConnection connection)
        {
            this.connection = connection;
            this.connection.MessageReceived += this.OnMessageReceived;
            this.requests = new ConcurrentDictionary<int, TaskCompletionSource<object>>();
        }
        /// <summary>
        /// Last id issued. It starts at zero, so the first id handed out is 1.
        /// </summary>
        private int requestCount;
        
        protected int GetNextRequestId()
        {
            // Interlocked.Increment gives each caller a distinct id even under concurrency; two
            // calls starting from 0 return 1 and 2.
            return Interlocked.Increment(ref this.requestCount);
        }
        
        protected async Task<object> SendRequestAsync(int id, string message)
        {
            TaskCompletionSource<object> @lock = new TaskCompletionSource<object>();
            // TryAdd fails if the id is already pending, so a reused id throws DebugException
            // instead of replacing the earlier waiter.
            bool isRegistered = this.requests.TryAdd(id, @lock);
            if (isRegistered)
            {
                // The entry is registered before the message goes out, so a reply that arrives at
                // once still finds it.
                await global::TaskExtensions.OnDefaultScheduler(this.connection.SendAsync(message));
                // Yields the object passed to OnRequestCompleted, or rethrows the DebugException
                // set by OnRequestFailed.
                return await global::TaskExtensions.OnDefaultScheduler(@lock.Task);
            }
            throw new DebugException(string.Format("Duplicate request: {0}", id));
        }
        
        protected void OnRequestCompleted(int id, object result)
        {
            TaskCompletionSource<object> taskCompletionSource;
            // TryRemove makes completion one-shot: a repeated or unknown id is ignored.
            if (this.requests.TryRemove(id, out taskCompletionSource))
            {
                taskCompletionSource.TrySetResult(result);
            }
        }
        
        protected void OnRequestFailed(int id, string message)
        {
            TaskCompletionSource<object> taskCompletionSource;
            if (this.requests.TryRemove(id, out taskCompletionSource))
            {
                DebugException exception = new DebugException(message);
                taskCompletionSource.TrySetException(exception);
            }
        }
        
        /// <summary>
        /// Adapts the connection's event signature to the abstract string handler.
        /// </summary>
        private void OnMessageReceived(object sender, EventArgs<string> eventArgs)
        {
            this.OnMessageReceived(eventArgs.Value);
        }
    }
}
