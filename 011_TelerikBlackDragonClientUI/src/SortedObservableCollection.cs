/*
 * An ObservableCollection that keeps its items sorted by a comparer, which is created lazily and
 * can be replaced by overriding CreateComparer. Every add, insert or set finds its position by
 * binary search over the underlying list, so the list must stay sorted for the search to be valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telerik.BlackDragon.Client.UI
{
    public class SortedObservableCollection<T> : ObservableCollection<T>
    {
        private IComparer<T> comparer;

        public IComparer<T> Comparer
        {
            get
            {
                if (comparer == null)
                {
                    comparer = CreateComparer();
                }

                return comparer;
            }
        }

        protected internal virtual IComparer<T> CreateComparer()
        {
            return Comparer<T>.Default;
        }

        /// <summary>
        /// The caller's index is ignored. The position comes from the comparer, so both Add and
        /// Insert keep the sort order.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            var insertionIndex = this.GetEffectiveInsertionIndex(item);
            base.InsertItem(insertionIndex, item);
        }

        /// <summary>
        /// Replacing is a removal followed by a sorted insert, so the new value can end up at a
        /// different index than the one it replaced.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            this.RemoveAt(index);
            this.InsertItem(index, item);
        }

        private int GetEffectiveInsertionIndex(T item)
        {
            int insertionIndex = this.BinarySearch(item);
            // When an equal item exists, the new item is inserted at the index the search found
            // for it.
            if (insertionIndex >= 0)
            {
                return insertionIndex++;
            }

            // A miss returns the complement of the index of the first larger item. For example,
            // searching for 4 in [1, 3, 5] returns ~2, so 4 goes to index 2.
            return ~insertionIndex;
        }

        private int BinarySearch(T item)
        {
            return ((List<T>)this.Items).BinarySearch(item, this.Comparer);
        }
    }
}
