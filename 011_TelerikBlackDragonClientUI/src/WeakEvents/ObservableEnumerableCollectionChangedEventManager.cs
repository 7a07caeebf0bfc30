namespace Telerik.BlackDragon.Client.UI.WeakEvents
{
    using System.Collections.Specialized;
    using Telerik.BlackDragon.Common.Collections;

    /// <summary>
    /// Weak event manager for collection changes on an IObservableEnumerable.
    /// </summary>
    public class ObservableEnumerableCollectionChangedEventManager<T> : WeakEventManager<ObservableEnumerableCollectionChangedEventManager<T>, IObservableEnumerable<T>, NotifyCollectionChangedEventArgs>
    {
        /// <summary>
        /// Subscribes to the source's collection changes.
        /// </summary>
        protected override void StartListening(IObservableEnumerable<T> source)
        {
            source.CollectionChanged += OnEventReceived;
        }

        /// <summary>
        /// Same handler as StartListening, so the subscription is removed.
        /// </summary>
        protected override void StopListening(IObservableEnumerable<T> source)
        {
            source.CollectionChanged -= OnEventReceived;
        }
    }
}
