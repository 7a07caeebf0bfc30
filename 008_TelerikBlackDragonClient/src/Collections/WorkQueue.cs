/*
 * Runs queued items one at a time through an asynchronous processor on the thread pool, keeping at
 * most one processing loop alive. Enqueue starts ProcessQueue only when the isProcessing flag is
 * false. The loop dequeues an item, awaits the processor, then calls itself; on an empty queue it
 * clears the flag and raises WorkComplete. Dispose cancels the token and marks the queue disposed,
 * which blocks new items and ends the loop at its next step.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Collections
{
    public class WorkQueue<T> : IDisposable
    {
        private readonly ConcurrentQueue<T> queue;
        private readonly ReaderWriterLockSlim locker;
        private readonly CancellationTokenSource cts;
        private readonly Func<T, Task> processor;
        private bool isProcessing;
        private bool isDisposed;

        public ReaderWriterLockSlim Locker
        {
            get
            {
                return this.locker;
            }
        }

        public event EventHandler WorkComplete;

        public bool IsProcessing
        {
            get
            {
                this.locker.EnterReadLock();
                var result = this.isProcessing;
                this.locker.ExitReadLock();

                return result;
            }

            private set
            {
                this.locker.EnterWriteLock();
                this.isProcessing = value;
                this.locker.ExitWriteLock();
            }
        }

        public WorkQueue(Func<T, Task> workProcessor)
        {
            this.queue = new ConcurrentQueue<T>();
            this.locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            this.cts = new CancellationTokenSource();
            this.processor = workProcessor;
        }

        /// <summary>
        /// The IsProcessing check and the start of processing happen under the write lock, so
        /// only one caller starts a loop.
        /// </summary>
        public void Enqueue(T item)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(typeof(WorkQueue<T>).FullName);
            }

            // The item is added before the flag is checked, so a loop that has not yet found the
            // queue empty will pick it up.
            this.queue.Enqueue(item);

            this.locker.EnterWriteLock();
            var start = !this.isProcessing;
            this.isProcessing = true;
            this.locker.ExitWriteLock();

            if (start)
            {
                this.ProcessQueue();
            }
        }

        public void Dispose()
        {
            this.locker.Dispose();
            this.cts.Cancel();
            this.cts.Dispose();

            this.isDisposed = true;
        }

        private async void ProcessQueue()
        {
            if (this.isDisposed)
            {
                return;
            }

            T item;

            // Dequeue and flag reset share one write lock with Enqueue's check. If Enqueue locks
            // first, its item is already queued and is dequeued here. If the loop locks first and
            // finds the queue empty, Enqueue then sees the flag cleared and starts a new loop.
            this.locker.EnterWriteLock();
            var dequeued = this.queue.TryDequeue(out item);
            if (!dequeued)
            {
                this.isProcessing = false;
            }

            this.locker.ExitWriteLock();

            if (!dequeued)
            {
                this.RaiseWorkComplete();

                return;
            }

            this.IsProcessing = true;

            // Exceptions from the processor are swallowed, including the cancellation raised when
            // the token is cancelled before the task starts, so one failing item does not stop the
            // queue. ConfigureAwait(false) makes the next step run on a pool thread.
            try
            {
                await Task.Run(async () => await this.processor(item), this.cts.Token).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch
            {
            }

            this.ProcessQueue();
        }

        private void RaiseWorkComplete()
        {
            var handler = this.WorkComplete;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Items are delegates; the processor invokes each one and awaits the task it returns.
    /// </summary>
    public class WorkQueue : WorkQueue<Func<Task>>
    {
        public WorkQueue()
            : base(workItem => workItem())
        {
        }
    }
}
