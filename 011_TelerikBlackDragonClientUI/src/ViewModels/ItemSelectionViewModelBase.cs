/*
 * Holds a list of items plus a selection exposed both as one SelectedItem and as a SelectedItems
 * collection, kept in step. Setting SelectedItem rewrites SelectedItems to hold just that item, or
 * empties it. Changing SelectedItems makes its first element the SelectedItem, and the
 * isSelectedItemsChanging flag stops that assignment from rewriting the collection again. Both
 * collections are created on first access through virtual factories, with their CollectionChanged
 * events forwarded as ItemsChanged and SelectedItemsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public class ItemSelectionViewModelBase<T> : BusyViewModel
    {
        private T selectedItem;
        private bool hasSelectedItem;
        private ObservableCollection<T> selectedItems;
        private ObservableCollection<T> items;
        private bool isSelectedItemsChanging;

        public event NotifyCollectionChangedEventHandler ItemsChanged;

        public event NotifyCollectionChangedEventHandler SelectedItemsChanged;

        public event EventHandler SelectedItemChanging;

        public event EventHandler SelectedItemChanged;

        public T SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                // object.Equals turns assigning an equal value into a no-op, which also ends the
                // round trip when SelectedItems feeds the same item back here.
                if (!object.Equals(this.selectedItem, value))
                {
                    // SelectedItemChanging fires while the old value is still stored;
                    // SelectedItemChanged fires only after HasSelectedItem and SelectedItems are
                    // synced.
                    this.RaiseSelectedItemChanging();
                    this.selectedItem = value;
                    this.RaisePropertyChanged("SelectedItem");
                    this.HandleSelectedItemChanged();
                    this.RaiseSelectedItemChanged();
                }
            }
        }

        public bool HasSelectedItem
        {
            get { return this.hasSelectedItem; }
            set
            {
                if (this.hasSelectedItem != value)
                {
                    this.hasSelectedItem = value;
                    this.RaisePropertyChanged("HasSelectedItem");
                }
            }
        }

        public IList<T> SelectedItems
        {
            get
            {
                if (this.selectedItems == null)
                {
                    this.InitializeSelectedItemsCollection();
                }

                return this.selectedItems;
            }
        }

        /// <summary>
        /// RefreshSelection and UpdateSelection read through this property, so an override changes
        /// what they see.
        /// </summary>
        public virtual IEnumerable Items
        {
            get { return ProtectedItems; }
        }

        protected IList<T> ProtectedItems
        {
            get
            {
                if (this.items == null)
                {
                    this.InitializeItemsCollection();
                }

                return this.items;
            }
        }

        /// <summary>
        /// When overridden to false, UpdateSelection does nothing and a selection whose item has
        /// gone is kept.
        /// </summary>
        protected virtual bool SelectFirstItemOnLoad
        {
            get { return true; }
        }

        protected virtual ObservableCollection<T> CreateItemsCollection()
        {
            return new SuspendableObservableCollection<T>();
        }

        protected virtual ObservableCollection<T> CreateSelectedItemsCollection()
        {
            return new SuspendableObservableCollection<T>();
        }

        protected void LoadItems(IEnumerable<T> items)
        {
            // Items are appended to the existing list, which is not cleared; the using scope is
            // disposed even if enumerating items throws.
            using (this.ProtectedItems.BeginSuspendNotifications())
            {
                foreach (var item in items)
                {
                    ProtectedItems.Add(item);
                }
            }

            this.UpdateSelection();
        }

        protected void UpdateItems(IEnumerable<T> newCollection, IEqualityComparer<T> comparer)
        {
            this.ProtectedItems.UpdateItems(newCollection, comparer);
            this.RefreshSelection(comparer);
        }

        protected void RefreshSelection(IEqualityComparer<T> comparer)
        {
            // OfType skips null entries, so a null selection never counts as contained. Example:
            // items A, B, C with B selected become A, C; B is missing, so UpdateSelection selects
            // A.
            bool containsSelectedItem = this.Items.OfType<T>().Contains(this.SelectedItem, comparer);

            if (!containsSelectedItem)
            {
                this.UpdateSelection();
            }
        }

        protected void RefreshSelection()
        {
            this.RefreshSelection(EqualityComparer<T>.Default);
        }

        protected void UpdateSelection()
        {
            if (this.SelectFirstItemOnLoad)
            {
                // With no items FirstOrDefault yields default, which clears the selection.
                this.SelectedItem = this.Items.OfType<T>().FirstOrDefault();
            }
        }

        protected void LoadSelection(IEnumerable<T> items)
        {
            using (this.SelectedItems.BeginSuspendNotifications())
            {
                this.SelectedItems.Clear();

                foreach (var item in items)
                {
                    this.SelectedItems.Add(item);
                }
            }
        }

        protected virtual void OnSelectedItemChanging(EventArgs eventArgs)
        {
            var handler = this.SelectedItemChanging;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnSelectedItemChanged(EventArgs eventArgs)
        {
            var handler = this.SelectedItemChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            var handler = this.SelectedItemsChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            var handler = this.ItemsChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void InitializeItemsCollection()
        {
            this.items = this.CreateItemsCollection();
            this.items.CollectionChanged += this.OnItemsCollectionChanged;
        }

        private void InitializeSelectedItemsCollection()
        {
            this.selectedItems = this.CreateSelectedItemsCollection();
            this.selectedItems.CollectionChanged += this.OnSelectedItemsCollectionChanged;
        }

        private void RaiseSelectedItemChanging()
        {
            this.OnSelectedItemChanging(EventArgs.Empty);
        }

        private void HandleSelectedItemChanged()
        {
            // For a T that is a non-nullable value type this is never null, so HasSelectedItem is
            // then true even for a default value.
            this.HasSelectedItem = (this.SelectedItem != null);

            // Skipped while the change comes from SelectedItems, which already hold the new item
            // first.
            if (!this.isSelectedItemsChanging)
            {
                if (this.HasSelectedItem)
                {
                    LoadSelection(new[] { this.SelectedItem });
                }
                else
                {
                    // If clearing raises CollectionChanged, the handler assigns default again,
                    // which the setter's equality check ignores.
                    this.SelectedItems.Clear();
                }
            }
        }

        private void RaiseSelectedItemChanged()
        {
            this.OnSelectedItemChanged(EventArgs.Empty);
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // An empty collection yields default and so clears the selection.
            this.isSelectedItemsChanging = true;
            this.SelectedItem = this.SelectedItems.FirstOrDefault();
            this.isSelectedItemsChanging = false;

            this.OnSelectedItemsCollectionChanged(eventArgs);
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            this.OnItemsCollectionChanged(eventArgs);
        }
    }
}
