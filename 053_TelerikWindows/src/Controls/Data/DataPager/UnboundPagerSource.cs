/*
 * Exposes a fake sequence of the integers 0 to Count-1 for the pager to enumerate, with no real
 * data behind it. Each change of Count to a new value raises one Reset notification so listeners
 * read the sequence again. Handlers are added and removed without locks, through a
 * compare-exchange loop on the backing delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Telerik.Windows.Controls.Data.DataPager
{
    /// <summary>
    /// Defines a custom source for the <see cref="DataPager"/>, used when <see cref="DataPager.IsTotalItemCountFixed"/> is false.
    /// </summary>
    internal class UnboundPagerSource : IEnumerable, INotifyCollectionChanged
    {
        /// <summary>
        /// Backing delegate for CollectionChanged; the add and remove accessors only ever replace
        /// it through Interlocked.CompareExchange.
        /// </summary>
        private NotifyCollectionChangedEventHandler eh;
        private int count;

        /// <summary>
        /// Occurs when the collection has changed. 
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler handle = this.eh;
                NotifyCollectionChangedEventHandler snapshot;
                
                // If another thread replaced eh between the read and the exchange, CompareExchange
                // returns that newer delegate, which differs from snapshot, so the loop combines
                // again starting from it.
                do
                {
                    snapshot = handle;
                    NotifyCollectionChangedEventHandler updated = (NotifyCollectionChangedEventHandler)System.Delegate.Combine(snapshot, value);
                    handle = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.eh, updated, snapshot);
                } while (handle != snapshot);
            }
            remove
            {
                NotifyCollectionChangedEventHandler handle = this.eh;
                NotifyCollectionChangedEventHandler snapshot;
                do
                {
                    snapshot = handle;
                    NotifyCollectionChangedEventHandler updated = (NotifyCollectionChangedEventHandler)System.Delegate.Remove(snapshot, value);
                    handle = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.eh, updated, snapshot);
                } while (handle != snapshot);
            }
        }

        /// <summary>
        /// Gets or sets the count of the unbound pager source.
        /// </summary>
        internal int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                // Negative counts are rejected here, before Enumerable.Range could see them.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("Count");
                }

                // Setting the same value raises nothing; going from 5 to 5 is silent, while going
                // from 5 to 7 raises exactly one Reset.
                if (value != this.count)
                {
                    this.count = value;
                    OnCollectionChanged();
                }
            }
        }

        private void OnCollectionChanged()
        {
            // Reset tells listeners to re-read the whole sequence rather than apply individual
            // adds or removes.
            if (this.eh != null)
            {
                this.eh(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // For Count 3 this yields 0, 1, 2; for Count 0 it yields an empty sequence.
            return Enumerable.Range(0, this.Count).GetEnumerator();
        }
    }
}
