namespace Telerik.BlackDragon.Client.Mobile.Core.WeakEvents
{
    using Project;
    using UI.WeakEvents;

    /// <summary>
    /// Provides weak event subscribtion for the MetadataPropertyChanged event on <see cref="IWelmelinProject" />.
    /// </summary>
    public class MetadataPropertyChangedWeakEventManager : WeakEventManager<MetadataPropertyChangedWeakEventManager, IWelmelinProject, MetadataPropertyChangedEventArgs>
    {
        /// <summary>
        /// Starts the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StartListening(IWelmelinProject source)
        {
            // The class and file names differ; the event handled is MetadataPropertyChanged. The
            // base manager forwards it weakly.
            source.MetadataPropertyChanged += this.OnEventReceived;
        }

        /// <summary>
        /// Stops the listening for the event on the specified source.
        /// </summary>
        /// <param name="source">The event source.</param>
        protected override void StopListening(IWelmelinProject source)
        {
            // Mirrors StartListening; if the handler differs, the subscription leaks.
            source.MetadataPropertyChanged -= this.OnEventReceived;
        }
    }
}
