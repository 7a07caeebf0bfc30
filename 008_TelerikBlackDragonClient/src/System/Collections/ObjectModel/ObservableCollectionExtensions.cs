/*
 * Exposes an ObservableCollection as an IObservableEnumerable, and an ObservableItemCollection as
 * an IObservableItemEnumerable, through small proxies. Each proxy enumerates the wrapped
 * collection directly and re-raises its events with the proxy as sender. The item proxy builds on
 * the collection proxy and adds ItemPropertyChanged, translated from the collection's ItemChanged
 * event. Both proxies subscribe with ordinary strong handlers, so a wrapped collection keeps its
 * proxies and their subscribers reachable for as long as it lives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Common.Collections;

namespace System.Collections.ObjectModel
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Each call creates a separate proxy with its own subscription to the collection.
        /// </summary>
        public static IObservableEnumerable<T> ToObservableEnumerable<T>(this ObservableCollection<T> collection)
        {
            return new ObservableCollectionProxy<T>(collection);
        }

        public static IObservableItemEnumerable<T> ToObservableItemEnumerable<T>(this ObservableItemCollection<T> collection) where T : class, INotifyPropertyChanged
        {
            return new ObservableItemCollectionProxy<T>(collection);
        }

        class ObservableCollectionProxy<T> : IObservableEnumerable<T>
        {
            private readonly ObservableCollection<T> collection; 

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            internal ObservableCollectionProxy(ObservableCollection<T> collection)
            {
                this.collection = collection;
                this.collection.CollectionChanged += OnCollectionChanged;
            }

            public IEnumerator<T> GetEnumerator()
            {
                return collection.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The check skips raising the event when the proxy has no subscribers.
                if (CollectionChanged != null)
                {
                    CollectionChanged(this, e);
                }
            }
        }

        class ObservableItemCollectionProxy<T> : ObservableCollectionProxy<T>, IObservableItemEnumerable<T> where T : class, INotifyPropertyChanged
        {
            public event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;

            /// <summary>
            /// Passing the collection to the base constructor means
            /// ObservableItemCollection&lt;T&gt; must derive from ObservableCollection&lt;T&gt;.
            /// Collection changes are therefore forwarded by the base class, and only item changes
            /// are wired here.
            /// </summary>
            public ObservableItemCollectionProxy(ObservableItemCollection<T> collection)
                : base(collection)
            {
                collection.ItemChanged += OnItemChanged;
            }

            private void OnItemChanged(object sender, ItemChangedEventArgs<T> e)
            {
                if (ItemPropertyChanged != null)
                {
                    // Each ItemChanged event becomes a new ItemPropertyChangedEventArgs carrying
                    // the same item and property name.
                    ItemPropertyChanged(this, new ItemPropertyChangedEventArgs<T>(e.Item, e.PropertyName));
                }
            }
        }
    }


}
