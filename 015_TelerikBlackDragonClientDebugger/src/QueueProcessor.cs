/*
 * Runs queued items one at a time through a single callback, all under one lock. Items can be
 * added from any thread, and Process drains the queue. Because of the isProcessing flag, a nested
 * Process call made from inside the callback on the same thread returns at once. Its items are
 * then handled by the loop that is already running.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public class QueueProcessor<T>
    {
        private Action<T> processOne;

        private object lockObject = new object();

        private bool isProcessing;

        private Queue<T> queue;

        internal QueueProcessor(Action<T> processOne)
        {
            this.processOne = processOne;

            this.queue = new Queue<T>();
        }

        internal void Enqueue(IEnumerable<T> entryCollection)
        {
            // The lock is re-entrant, so the single-item Enqueue can take it again, and the whole
            // collection is added without entries from other threads in between.
            lock (this.lockObject)
            {
                foreach (var entry in entryCollection)
                {
                    this.Enqueue(entry);
                }
            }
        }

        internal void Enqueue(T entry)
        {
            lock (this.lockObject)
            {
                this.queue.Enqueue(entry);
            }
        }

        internal void EnqueueAndProcess(IEnumerable<T> entryCollection)
        {
            this.Enqueue(entryCollection);
            this.Process();
        }

        internal void EnqueueAndProcess(T entry)
        {
            this.Enqueue(entry);
            this.Process();
        }

        internal void Process()
        {
            lock (this.lockObject)
            {
                if (!this.isProcessing)
                {
                    this.isProcessing = true;

                    try
                    {
                        while (this.queue.Count > 0)
                        {
                            var current = this.queue.Dequeue();
                            this.processOne(current);
                        }
                    }
                    finally
                    {
                        // If the callback throws, the flag is reset and the exception propagates,
                        // while the remaining items stay queued for the next Process call.
                        this.isProcessing = false;
                    }
                }
            }
        }
    }
}
