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
        /// The source must also implement INotifyCollectionChanged, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected override void StartListening(IObservableEnumerable<T> source)
        {
            source.CollectionChanged += OnEventReceived;
        }

        /// <summary>
        /// Same cast and handler as StartListening, so the subscription is removed.
        /// </summary>
        protected override void StopListening(IObservableEnumerable<T> source)
        {
            source.CollectionChanged -= OnEventReceived;
        }
    }
}
