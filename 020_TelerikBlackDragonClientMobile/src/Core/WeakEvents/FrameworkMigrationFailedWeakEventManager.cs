namespace Telerik.BlackDragon.Client.Mobile.Core.WeakEvents
{
    using System;

    /// <summary>
    /// Provides weak event subscribtion for the MigrationFailed event on <see cref="IWelmelinProject" />.
    /// </summary>
    public class FrameworkMigrationFailedWeakEventManager : Client.UI.WeakEvents.WeakEventManager<FrameworkMigrationFailedWeakEventManager, IWelmelinProject, EventArgs>
    {
        /// <summary>
        /// Starts the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StartListening(IWelmelinProject source)
        {
            // The event carries a plain EventArgs, so listeners get no failure detail. The base
            // manager forwards it weakly.
            source.MigrationFailed += this.OnEventReceived;
        }

        /// <summary>
        /// Stops the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StopListening(IWelmelinProject source)
        {
            // Mirrors StartListening; if the handler differs, the subscription leaks.
            source.MigrationFailed -= this.OnEventReceived;
        }
    }
}
