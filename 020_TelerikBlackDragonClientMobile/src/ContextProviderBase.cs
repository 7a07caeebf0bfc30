/*
 * Holds a context object of type T and runs callbacks once that context becomes available. Callers
 * register actions through SubscribeForContextRegistered. While the context is null, those actions
 * are queued in one multicast delegate, and the first non-null assignment to Context runs the
 * queue and clears it. Each callback runs inside its own try/catch that sends exceptions to the
 * imported Logger, so one failing action does not stop the ones after it.
 */
using System;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Mobile
{
    public abstract class ContextProviderBase<T> : IContextProvider<T>
        where T : class
    {
        /// <summary>
        /// Queued actions, combined with +=; null when nothing is waiting.
        /// </summary>
        private Action subscriptions;
        private T context;

        public T Context
        {
            get
            {
                return this.context;
            }

            set
            {
                // T is a class, so this compares references: assigning the same instance again
                // runs nothing, and assigning null clears the context without running queued
                // actions.
                if (this.context != value)
                {
                    this.context = value;

                    if (this.Context != null)
                    {
                        this.ExecuteSubscriptions();
                    }
                }
            }
        }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// If the context is already set, the action runs at once and is not kept; otherwise it
        /// waits for the next non-null Context assignment.
        /// </summary>
        public void SubscribeForContextRegistered(Action<T> action)
        {
            if (this.Context == null)
            {
                this.subscriptions += () => this.ExecuteSubscription(action);
            }
            else
            {
                this.ExecuteSubscription(action);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The queue is dropped before Context is cleared, so no pending action runs during
        /// disposal.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                this.subscriptions = null;
                this.Context = null;
            }
        }

        private void ExecuteSubscriptions()
        {
            // The queue is detached before it is invoked, so an action that assigns a new Context
            // does not run the queued actions a second time.
            var subscriptionsCopy = this.subscriptions;
            this.subscriptions = null;

            if (subscriptionsCopy != null)
            {
                subscriptionsCopy();
            }
        }

        private void ExecuteSubscription(Action<T> action)
        {
            try
            {
                action(this.Context);
            }
            catch (Exception exc)
            {
                // Exceptions from an action are logged and not rethrown.
                this.Logger.LogException(exc);
            }
        }
    }
}
