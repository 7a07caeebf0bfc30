/*
 * Turns each item's PropertyChanged into an ItemChanged event raised by the collection itself.
 * Item subscriptions follow the collection's own change notifications. OnCollectionChanged hooks
 * added items and unhooks removed ones, and ClearItems unhooks everything before clearing. A
 * property change flows from OnItemPropertyChanged through OnItemChanged to two events: first the
 * typed ItemChanged, then the untyped one exposed through INotifyItemChanged.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Telerik.BlackDragon.Client.Collections
{
    public class ObservableItemCollection<T> : SuspendableObservableCollection<T>, INotifyItemChanged
        where T : class, INotifyPropertyChanged
    {
        public event System.EventHandler<ItemChangedEventArgs<T>> ItemChanged;
        /// <summary>
        /// Backing store for the explicit INotifyItemChanged event; its handlers receive the same
        /// ItemChangedEventArgs&lt;T&gt; instance that ItemChanged handlers got.
        /// </summary>
        private event System.EventHandler<ItemChangedEventArgs> NonGenericItemChanged;

        event System.EventHandler<ItemChangedEventArgs> INotifyItemChanged.ItemChanged
        {
            add
            {
                lock (this)
                {
                    this.NonGenericItemChanged += value;
                }
            }

            remove
            {
                lock (this)
                {
                    this.NonGenericItemChanged -= value;
                }
            }
        }

        /// <summary>
        /// A clear raises a Reset notification that carries no OldItems, so OnCollectionChanged
        /// could not unhook anything; the handlers are removed here first, with null entries
        /// skipped.
        /// </summary>
        protected override void ClearItems()
        {
            var items = this.Items;
            foreach (var item in items.Where(i => i != null))
            {
                item.PropertyChanged -= this.OnItemPropertyChanged;
            }

            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Subscriptions change only after base has raised CollectionChanged. On a move the
            // same item is in both NewItems and OldItems, so it is hooked and then unhooked and
            // keeps the subscription count it had before.
            base.OnCollectionChanged(e);
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += this.OnItemPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= this.OnItemPropertyChanged;
                }
            }
        }

        protected virtual void OnItemChanged(ItemChangedEventArgs<T> e)
        {
            this.RaiseGenericItemChanged(e);
            this.RaiseNonGenericItemChanged(e);
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnItemChanged(new ItemChangedEventArgs<T>((T)sender, e.PropertyName));
        }

        private void RaiseGenericItemChanged(ItemChangedEventArgs<T> e)
        {
            var handler = this.ItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseNonGenericItemChanged(ItemChangedEventArgs<T> e)
        {
            var handler = this.NonGenericItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
