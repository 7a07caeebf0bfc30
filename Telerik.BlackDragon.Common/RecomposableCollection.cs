/*
 * Keeps two lists. Add, Insert, Remove, RemoveAt, Clear and the indexer setter change only the
 * staging list that composition fills, while Count, Contains, IndexOf, CopyTo, enumeration and the
 * indexer getter read only the visible list. OnImportsSatisfied reconciles the two: it first drops
 * visible items the staging list lacks, then appends staged items the visible list lacks, so
 * listeners get every Remove event before any Add event.
 */
namespace Telerik.BlackDragon.Common
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// The target of a recomposable ImportMany. Composition clears and refills the list; the new items take effect in
    /// OnImportsSatisfied, which raises one Remove event per item that left and one Add event per item that came, as
    /// the comparer sees them, so items already present keep their place and raise nothing.
    /// </summary>
    public class RecomposableCollection<T> : IList<T>, Collections.IObservableEnumerable<T>
    {
        private readonly IEqualityComparer<T> comparer;

        /// <summary>
        /// The visible contents; they change only inside OnImportsSatisfied, and each change is
        /// followed by its event.
        /// </summary>
        private readonly List<T> items = new List<T>();

        /// <summary>
        /// The staging list. Its changes stay unseen through Count or enumeration until the next
        /// OnImportsSatisfied.
        /// </summary>
        private readonly List<T> imported = new List<T>();

        public RecomposableCollection()
            : this(EqualityComparer<T>.Default)
        {
        }

        public RecomposableCollection(IEqualityComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return this.items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return this.items[index]; }
            set { this.imported[index] = value; }
        }

        public void OnImportsSatisfied()
        {
            // ToArray takes the removals as a snapshot, so the list can shrink inside the loop.
            // Example: visible [A, B, C] and staged [C, D]: A leaves at index 0, then B also
            // leaves at index 0, and the next pass adds D at index 1.
            foreach (var item in this.items.Where(item => !this.imported.Contains(item, this.comparer)).ToArray())
            {
                // The index is looked up again for each item because every removal shifts the
                // items after it.
                var index = this.items.IndexOf(item);
                this.items.RemoveAt(index);
                this.Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }

            foreach (var item in this.imported.Where(item => !this.items.Contains(item, this.comparer)).ToArray())
            {
                this.items.Add(item);
                // New items always go to the end, so the reported index is the last position.
                this.Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, this.items.Count - 1));
            }
        }

        public void Add(T item)
        {
            this.imported.Add(item);
        }

        public void Clear()
        {
            this.imported.Clear();
        }

        public void Insert(int index, T item)
        {
            this.imported.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return this.imported.Remove(item);
        }

        public void RemoveAt(int index)
        {
            this.imported.RemoveAt(index);
        }

        public bool Contains(T item)
        {
            return this.items.Contains(item, this.comparer);
        }

        public int IndexOf(T item)
        {
            return this.items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot leave it null.
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
