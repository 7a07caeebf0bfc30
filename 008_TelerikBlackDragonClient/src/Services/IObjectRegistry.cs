using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Represents an item registry.
    /// </summary>
    /// <typeparam name="TItem">The type of registered items.</typeparam>
    public interface IObjectRegistry<TItem>
    {
        /// <summary>
        /// Gets the registered instances.
        /// </summary>
        IEnumerable<TItem> Items { get; }

        /// <summary>
        /// Occurs when an instance is registered.
        /// </summary>
        event EventHandler<EventArgs<TItem>> Registered;

        /// <summary>
        /// Occurs when an instance is unregistered.
        /// </summary>
        event EventHandler<EventArgs<TItem>> Unregistered;

        /// <summary>
        /// Registers the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        void Register(TItem instance);

        /// <summary>
        /// Unregisters the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        void Unregister(TItem instance);
    }
}
