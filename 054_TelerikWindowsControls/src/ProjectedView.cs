using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a list of items that are created from a collection. For each item in the source collection
    /// an item is created for the <seealso cref="ProjectedView&lt;T&gt;"/> and it is projected
    /// for the item in the source collection.
    /// </summary>
    /// <typeparam name="T">The type of items that the list contains.</typeparam>
    public class ProjectedView<T> : IEnumerable<T>, INotifyCollectionChanged, IWeakEventListener<NotifyCollectionChangedEventArgs>, IDisposable where T : new()
    {
        #region Fields
        /// <summary>
        /// List of the projected items.
        /// </summary>
        private List<T> projectedItemList;

        /// <summary>
        /// The source collection.
        /// </summary>
        private IEnumerable sourceList;

        /// <summary>
        /// The event token for registering for 
        /// <see cref="ProjectedView&lt;T&gt;.ObservableSourceListCollectionChanged"/>.
        /// </summary>
        private WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> collectionChangedToken;
        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="ProjectedView&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="sourceList">
        /// The source collection.
        /// </param>
        public ProjectedView(IEnumerable sourceList)
        {
            // A null source is rejected up front because every later read, including the lazy
            // projection, enumerates this list without a check.
            if (sourceList == null)
            {
                throw new ArgumentNullException("sourceList", "The source list cannot be null");
            }

            this.sourceList = sourceList;

            // Only sources that implement INotifyCollectionChanged are tracked; a plain enumerable
            // is projected once and never updated afterwards.
            if (this.ObservableSourceList != null)
            {
                // The subscription goes through a weak event, so the source list does not keep
                // this view alive; the token is kept only so Dispose can detach early.
                this.collectionChangedToken = WeakEvent.Subscribe<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>("CollectionChanged", 
                    this.ObservableSourceList, this);
            }
        }


        #endregion Constructor

        #region Events

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion Events

        #region Public Properties
        /// <summary>
        /// Gets the number of the items in the projected collection.
        /// </summary>
        public int Count
        {
            get
            {
                return this.ProjectedItemList.Count;
            }
        }

        /// <summary>
        /// Gets the list of the projected items.
        /// </summary>
        private List<T> ProjectedItemList
        {
            get 
            {
                // Projection is lazy: the first read of Count, the indexer or the enumerator
                // builds the list, and that is when the add hooks first run for the initial items.
                if (this.projectedItemList == null)
                {
                    // ProjectSourceList assigns the backing field itself, so the return below
                    // never yields null after this call.
                    this.ProjectSourceList();
                }

                return this.projectedItemList; 
            }
        }

        /// <summary>
        /// Gets the observable collection where 
        /// <see cref="ProjectedView&lt;T&gt;"/> takes the items from.
        /// </summary>
        private INotifyCollectionChanged ObservableSourceList
        {
            get 
            { 
                return this.sourceList as INotifyCollectionChanged; 
            }
        }

        #endregion Public Properties
        
        #region Public Indexers

        /// <summary>
        /// Gets the item that is on the specified index.
        /// </summary>
        /// <param name="index">The index of the item to return.</param>
        /// <returns>The item that is in the specified index.</returns>
        public T this[int index]
        {
            get 
            {
                return this.ProjectedItemList[index];
            }
        }

        #endregion Public Indexers

        #region Public Methods

        /// <summary>Returns an enumerator that iterates through the collection.</summary>
        /// <returns>Returns an enumerator that iterates through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return this.ProjectedItemList.GetEnumerator();
        }

        /// <summary>Returns an enumerator that iterates through a collection. </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #region IDisposable Members

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose()
        {
            // The token is cleared after unsubscribing so a second Dispose does nothing to the
            // weak event.
            if (this.collectionChangedToken != null)
            {
                this.collectionChangedToken.Unsubscribe();
                this.collectionChangedToken = null;
            }
            
            // OnDispose runs after the source subscription is gone, so no collection change can
            // arrive while a derived class tears down.
            this.OnDispose();

            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion Public Methods

        /// <summary>
        /// This method is called only when the collection changes and there is a new item.
        /// </summary>
        /// <param name="addedItem">The new item.</param>
        internal virtual void OnItemAddedCore(T addedItem)
        {
            this.OnItemAdded(addedItem);
        }

        /// <summary>
        /// This method is called only when the collection changes and there is a removed item.
        /// </summary>
        /// <param name="removedItem">The removed item.</param>
        internal virtual void OnItemRemovedCore(T removedItem)
        {
            // A removed container has its DataItem cleared so it no longer refers to the source
            // object it was projected from.
            if(removedItem is IDataItemContainer)
            {
                (removedItem as IDataItemContainer).DataItem = null;
            }
            this.OnItemRemoved(removedItem);
        }

        #region Protected Methods

        /// <summary>
        /// This method is called when <see cref="IDisposable.Dispose"/> is called.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// This method is called when an item was projected.
        /// </summary>
        /// <param name="projectedItem">The item that is created from the source list.</param>
        /// <param name="sourceItem">The item from the source list.</param>
        protected virtual void OnItemProjected(T projectedItem, object sourceItem)
        { 
        }
        
        /// <summary>
        /// This method is called when the source list changes and there is a new item.
        /// </summary>
        /// <param name="addedItem">The new item.</param>
        protected virtual void OnItemAdded(T addedItem)
        {
        }

        /// <summary>
        /// This method is called when the source list changes and there is a removed item.
        /// </summary>
        /// <param name="removedItem">The removed item.</param>
        protected virtual void OnItemRemoved(T removedItem)
        {
        }

        /// <summary>
        /// This method is called before the projected colection updates itself with the new items from the source collection.
        /// </summary>
        protected virtual void OnItemsClearing()
        {
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// This method is triggered when the source list is changed.
        /// </summary>
        /// <param name="sender">The object that is source of the event.</param>
        /// <param name="e">The event args.</param>
        private void ObservableSourceListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each case handles only the first item in NewItems; a notification that carries
            // several items projects just one of them.
            T item;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Until the first read the list is not built; the lazy projection will
                    // include the new source item itself.
                    if (this.projectedItemList == null)
                    {
                        break;
                    }

                    // The projected item is inserted at the same index as in the source, which
                    // keeps both lists aligned position by position.
                    item = this.ProjectItem(e.NewItems[0]);
                    // The list is already built here, so this insert adds the new source item
                    // only once.
                    this.ProjectedItemList.Insert(e.NewStartingIndex, item);
                    this.OnItemAddedCore(item);
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, e.NewStartingIndex));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Until the first read the list is not built; the lazy projection will
                    // already omit the removed source item.
                    if (this.projectedItemList == null)
                    {
                        break;
                    }

                    // The item is read before RemoveAt so it can be reported in the event and
                    // passed to the removal hook.
                    T itemToRemove = this.ProjectedItemList[e.OldStartingIndex];
                    this.ProjectedItemList.RemoveAt(e.OldStartingIndex);

                    // Listeners are notified while the removed item still carries its DataItem;
                    // the removal hook that clears it runs afterwards.
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, itemToRemove, e.OldStartingIndex));
                    this.OnItemRemovedCore(itemToRemove);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Replace reuses NewStartingIndex for the old slot, so the old and new items
                    // must share one position.
                    T newItem = this.ProjectItem(e.NewItems[0]);
                    T oldItem = this.ProjectedItemList[e.NewStartingIndex];
                    this.ProjectedItemList[e.NewStartingIndex] = newItem;
                    // The new item is hooked before listeners hear of the change, and the old item
                    // is unhooked only after they have seen it.
                    this.OnItemAddedCore(newItem);
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, oldItem, e.NewStartingIndex));
                    this.OnItemRemovedCore(oldItem);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Clearing hooks run against the old list before ProjectSourceList replaces
                    // it, so derived classes can detach from the items about to be dropped.
                    this.OnItemsClearing();
                    // Rebuilding also runs the add hook for every item again, so a reset
                    // re-subscribes each new projected item.
                    this.ProjectSourceList();
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    break;

                default:
                    // Move, and any other action, throws rather than leaving this list out of step
                    // with the source.
                    throw new NotSupportedException("Operation is not supported.");
            }
        }

        /// <summary>
        /// Raises the <see cref="INotifyCollectionChanged.CollectionChanged"/> event.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, args);
            }
        }

        /// <summary>
        /// Projects the source collection in the current collection.
        /// </summary>
        private void ProjectSourceList()
        {
            // A fresh list is always created, so any earlier projected items are dropped rather
            // than updated.
            this.projectedItemList = new List<T>();

            foreach (object sourceItem in this.sourceList)
            {
                T item = this.ProjectItem(sourceItem);
                this.projectedItemList.Add(item);

                this.OnItemAddedCore(item);
            }
        }

        /// <summary>
        /// Creates an item of type T from a data item.
        /// </summary>
        /// <param name="dataItem">The data item from the source list.</param>
        /// <returns>T item.</returns>
        private T ProjectItem(object dataItem)
        {
            // For a value type default(T) is used as the item; for a reference type default(T) is
            // null, so a new instance is created each time.
            T item = default(T) != null ? default(T) : new T();

            // Only items that implement IDataItemContainer receive the source object; other types
            // get just the OnItemProjected callback.
            if (item is IDataItemContainer)
            {
                (item as IDataItemContainer).DataItem = dataItem;
            }

            this.OnItemProjected(item, dataItem);
            return item;
        }
        #endregion Private Methods

        #region IWeakEventListener Members

        /// <summary>
        /// The weak event delivers source changes here, which forwards them to the normal change
        /// handler.
        /// </summary>
        void IWeakEventListener<NotifyCollectionChangedEventArgs>.ReceiveWeakEvent(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.ObservableSourceListCollectionChanged(sender, args);
        }

        #endregion
    }
}
