using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a collection.
    /// To each item of the source collection an item from type <typeparamref name="T" /> is created
    /// and projected the item from the source collection.
    /// It subscribes to the <see cref="INotifyPropertyChanged.PropertyChanged"/> event of
    /// the new items.
    /// </summary>
    /// <typeparam name="T">The type of items that the collection contains.</typeparam>
    public class ObservableProjectedView<T> : ProjectedView<T>, INotifyItemChanged where T : INotifyPropertyChanged, new()
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableProjectedView&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="sourceCollection">The source collection.</param>
        public ObservableProjectedView(IEnumerable sourceCollection)
            : base(sourceCollection)
        {
        }


        #endregion Constructor

        #region INotifyItemChanged Members

        /// <summary>
        /// Occurs when an item in the collection has changed.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs> ItemChanged;

        #endregion

        #region Internal methods

        /// <summary>
        /// This method is called only when the collection changes and there is a new item.
        /// It subscribes to <see cref="INotifyPropertyChanged.PropertyChanged"/>.
        /// </summary>
        /// <param name="addedItem">The new item.</param>
        internal override void OnItemAddedCore(T addedItem)
        {
            // The base hook runs first, which calls OnItemAdded before this view starts
            // listening, as the remove path does with its base hook.
            base.OnItemAddedCore(addedItem);
            // Each projected item is hooked once per add; a reset first detaches all items before
            // re-projecting to avoid double subscriptions.
            addedItem.PropertyChanged += this.ItemPropertyChanged;
        }

        /// <summary>
        /// This method is called only when the collection changes and there is a removed item.
        /// It unsubscribes to <see cref="INotifyPropertyChanged.PropertyChanged"/>.
        /// </summary>
        /// <param name="removedItem">The removed item.</param>
        internal override void OnItemRemovedCore(T removedItem)
        {
            // The base hook runs first, which clears DataItem and calls OnItemRemoved before this
            // view stops listening.
            base.OnItemRemovedCore(removedItem);
            removedItem.PropertyChanged -= this.ItemPropertyChanged;
        }

        #endregion Internal methods

        #region Protected Methods

        /// <summary>
        /// This method is called when <see cref="IDisposable.Dispose"/> is called.
        /// </summary>
        protected override void OnDispose()
        {
            // Disposing detaches from every current item so items kept elsewhere do not keep
            // raising ItemChanged through this view.
            this.DetachEvents();
        }

        /// <summary>
        /// This method is called before the projected colection updates itself with the new items from the source collection.
        /// </summary>
        protected override void OnItemsClearing()
        {
            // Enumerating here reads the list still held before the reset rebuild, which is the
            // set of items that were subscribed.
            this.DetachEvents();
        }
        
        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// This method detaches the subscription to the item's PropertyChanged event.
        /// </summary>
        private void DetachEvents()
        {
            // Enumerating this view can trigger the lazy projection if it has not happened yet,
            // which subscribes items just before they are detached.
            foreach (T item in this)
            {
                item.PropertyChanged -= this.ItemPropertyChanged;
            }
        }

        /// <summary>
        /// Handles the property change for each item in the source collection.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event args.</param>
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is cast to T; only items added through this view are subscribed, so the
            // cast holds for events routed here.
            this.OnItemChanged((T)sender, e.PropertyName);
        }

        /// <summary>
        /// Raises the <see cref="INotifyItemChanged.ItemChanged"/> event.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="propertyName">Name of the property.</param>
        private void OnItemChanged(T item, string propertyName)
        {
            if (this.ItemChanged != null)
            {
                // The event is raised with the item as sender rather than this view.
                this.ItemChanged(item, new ItemChangedEventArgs<T>(item, propertyName));
            }
        }

        #endregion Private Methods

    }
}
