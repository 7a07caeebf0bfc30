namespace Telerik.BlackDragon.Client.Mobile.Core.WeakEvents
{
    using System;

    /// <summary>
    /// Provides weak event subscribtion for the Migrated event on <see cref="IWelmelinProject" />.
    /// </summary>
    public class FrameworkMigratedWeakEventManager : Client.UI.WeakEvents.WeakEventManager<FrameworkMigratedWeakEventManager, IWelmelinProject, EventArgs<Common.Data.MigrationResult>>
    {
        /// <summary>
        /// Starts the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StartListening(IWelmelinProject source)
        {
            // OnEventReceived is forwarded through the base manager, so the source does not keep
            // listeners alive. StopListening has to detach exactly this handler.
            source.Migrated += this.OnEventReceived;
        }

        /// <summary>
        /// Stops the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StopListening(IWelmelinProject source)
        {
            // Mirrors StartListening; if the handler differs, the subscription leaks.
            source.Migrated -= this.OnEventReceived;
        }
    }
}
