namespace Telerik.BlackDragon.Client.Mobile.Core.WeakEvents
{
    using System;

    /// <summary>
    /// Provides weak event subscribtion for the Migrating event on <see cref="IWelmelinProject" />.
    /// </summary>
    public class FrameworkMigratingWeakEventManager : Client.UI.WeakEvents.WeakEventManager<FrameworkMigratingWeakEventManager, IWelmelinProject, EventArgs>
    {
        /// <summary>
        /// Starts the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StartListening(IWelmelinProject source)
        {
            // Raised before migration, with plain EventArgs. The base manager forwards it weakly.
            source.Migrating += this.OnEventReceived;
        }

        /// <summary>
        /// Stops the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StopListening(IWelmelinProject source)
        {
            // Mirrors StartListening; if the handler differs, the subscription leaks.
            source.Migrating -= this.OnEventReceived;
        }
    }
}
