namespace Telerik.BlackDragon.Client.Services.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Defines the implementation of a basic service responsible for registering new object.
    /// </summary>
    /// <typeparam name="TItem">The type of the items to be registered.</typeparam>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is base class.")]
    public abstract class ObjectRegistryBase<TItem> : IObjectRegistry<TItem>
    {
        /// <summary>
        /// This set is also the lock object for every access, so reads and writes never overlap;
        /// duplicates follow TItem's own equality.
        /// </summary>
        private readonly ISet<TItem> container;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectRegistryBase{T}"/> class.
        /// </summary>
        protected ObjectRegistryBase()
        {
            this.container = new HashSet<TItem>();
        }

        /// <summary>
        /// Registers the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        public void Register(TItem instance)
        {
            // The event fires outside the lock and only when the item was newly added, so
            // registering twice raises it once.
            if (this.RegisterCore(instance))
            {
                this.RaiseRegistered(instance);
            }
        }

        /// <summary>
        /// Unregisters the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        public void Unregister(TItem instance)
        {
            if (this.UnregisterCore(instance))
            {
                // Handlers run before disposal so they can still use the instance; anything they
                // keep afterwards is already disposed.
                this.RaiseUnregistered(instance);
                this.DisposeResources(instance);
            }
        }

        /// <summary>
        /// Gets the sequence of all registered items.
        /// </summary>
        public IEnumerable<TItem> Items
        {
            get
            {
                lock (this.container)
                {
                    // A snapshot array is returned so callers can iterate while other threads
                    // register or unregister.
                    return this.container.ToArray();
                }
            }
        }

        private bool RegisterCore(TItem instance)
        {
            lock (this.container)
            {
                return this.container.Add(instance);
            }
        }

        private bool UnregisterCore(TItem instance)
        {
            lock (this.container)
            {
                return this.container.Remove(instance);
            }
        }

        private void DisposeResources(TItem instance)
        {
            var disposable = instance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        private void RaiseRegistered(TItem instance)
        {
            // Copying the delegate first avoids a race with the last handler unsubscribing between
            // check and call.
            var handler = this.Registered;
            if (handler != null)
            {
                var eventArgs = new EventArgs<TItem>(instance);
                handler(this, eventArgs);
            }
        }

        private void RaiseUnregistered(TItem instance)
        {
            var handler = this.Unregistered;
            if (handler != null)
            {
                var eventArgs = new EventArgs<TItem>(instance);
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Occurs when new item is registered.
        /// </summary>
        public event EventHandler<EventArgs<TItem>> Registered;

        /// <summary>
        /// Occurs when item is unregistered.
        /// </summary>
        public event EventHandler<EventArgs<TItem>> Unregistered;
    }
}
