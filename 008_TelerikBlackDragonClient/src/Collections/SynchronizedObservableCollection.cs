using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.BlackDragon.Client.Collections
{
    /// <summary>
    /// <see cref="ObservableCollection{T}"/> wrapper that dispatches modifications to its items through
    /// <see cref="SynchronizedObservableCollectionContext.DispatcherSynchronizationContext"/> when it is set.
    /// </summary>
    public class SynchronizedObservableCollection<T> : ObservableCollection<T>, ICollection<T>
    {
        public SynchronizedObservableCollection()
            : this(Enumerable.Empty<T>())
        {
        }

        /// <summary>
        /// The backing list is a lock-guarded SynchronizedCollection, so reads from other threads
        /// see a consistent list.
        /// </summary>
        public SynchronizedObservableCollection(IEnumerable<T> items)
            : base(new SynchronizedCollection<T>(items))
        {
        }

        /// <summary>
        /// The item's index is taken where it is removed, on the dispatcher, so removals from several threads do not
        /// shift each other's index. Callers through ICollection{T} reach it too (the class names that interface).
        /// </summary>
        public new bool Remove(T item)
        {
            var removed = false;
            this.Dispatch(() => removed = base.Remove(item));
            return removed;
        }

        protected override void InsertItem(int index, T item)
        {
            this.Dispatch(() => this.InsertItemReal(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            this.Dispatch(() => this.MoveItemReal(oldIndex, newIndex));
        }

        protected override void SetItem(int index, T item)
        {
            this.Dispatch(() => this.SetItemReal(index, item));
        }

        protected override void RemoveItem(int index)
        {
            this.Dispatch(() => this.RemoveItemReal(index));
        }

        protected override void ClearItems()
        {
            this.Dispatch(() => this.ClearItemsRealy());
        }

        /// <summary>
        /// Send blocks until the dispatcher runs the action, so the change is complete when the
        /// caller returns; without a context the action runs on the calling thread.
        /// </summary>
        private void Dispatch(Action action)
        {
            var dispatcher = SynchronizedObservableCollectionContext.DispatcherSynchronizationContext;
            if (dispatcher != null)
            {
                dispatcher.Send(action);
                return;
            }

            action();
        }

        private void ClearItemsRealy()
        {
            base.ClearItems();
        }

        private void RemoveItemReal(int index)
        {
            base.RemoveItem(index);
        }

        private void SetItemReal(int index, T item)
        {
            base.SetItem(index, item);
        }

        private void MoveItemReal(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
        }

        private void InsertItemReal(int index, T item)
        {
            base.InsertItem(index, item);
        }
    }
}
