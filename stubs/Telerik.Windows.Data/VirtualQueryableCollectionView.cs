// Stand-in for Telerik.Windows.Data's VirtualQueryableCollectionView on-demand loading: VirtualItemCount slots, filled
// by Load; reading a slot that is not loaded yet asks for its page (LoadSize items) through ItemsLoading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Telerik.Windows.Data
{
    public class VirtualQueryableCollectionViewItemsLoadingEventArgs : EventArgs
    {
        public VirtualQueryableCollectionViewItemsLoadingEventArgs(int startIndex, int itemCount)
        {
            this.StartIndex = startIndex;
            this.ItemCount = itemCount;
        }

        public int StartIndex { get; private set; }

        public int ItemCount { get; private set; }
    }

    public partial class VirtualQueryableCollectionView : IList
    {
        private readonly List<object> slots = new List<object>();
        private readonly HashSet<int> requestedPages = new HashSet<int>();
        private int loadSize = 50;

        public event EventHandler<VirtualQueryableCollectionViewItemsLoadingEventArgs> ItemsLoading;

        public int LoadSize
        {
            get { return this.loadSize; }
            set { this.loadSize = Math.Max(1, value); }
        }

        /// <summary>
        /// Setting it drops every loaded item; the slots are asked for again when read.
        /// </summary>
        public int VirtualItemCount
        {
            get { return this.slots.Count; }
            set
            {
                this.slots.Clear();
                this.requestedPages.Clear();
                this.slots.AddRange(new object[Math.Max(0, value)]);
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                this.OnPropertyChanged("VirtualItemCount");
            }
        }

        int ICollection.Count
        {
            get { return this.slots.Count; }
        }

        object IList.this[int index]
        {
            get
            {
                if (this.slots[index] == null)
                {
                    this.RequestPage(index / this.LoadSize);
                }

                return this.slots[index];
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Puts the items into the slots from startIndex on (items past the end are dropped).
        /// </summary>
        public void Load(int startIndex, IEnumerable items)
        {
            int index = startIndex;
            foreach (var item in items)
            {
                if (index >= this.slots.Count)
                {
                    break;
                }

                this.slots[index++] = item;
            }

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            var list = (IList)this;
            for (int i = 0; i < this.slots.Count; i++)
            {
                yield return list[i];
            }
        }

        bool IList.Contains(object value)
        {
            return value != null && this.slots.Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return value == null ? -1 : this.slots.IndexOf(value);
        }

        private void RequestPage(int page)
        {
            if (!this.requestedPages.Add(page))
            {
                return;
            }

            int start = page * this.LoadSize;
            var handler = this.ItemsLoading;
            if (handler != null)
            {
                handler(this, new VirtualQueryableCollectionViewItemsLoadingEventArgs(start, Math.Min(this.LoadSize, this.slots.Count - start)));
            }
        }
    }
}
