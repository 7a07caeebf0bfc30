/*
 * Exposes the inherited ProtectedItems through a lazily built ICollectionView, which is what Items
 * returns to bindings. The view is created on first access through the overridable
 * CreateCollectionView. It gets a default sort when T implements IComparable, and applies
 * ItemsFilter when a subclass supplies one. Reset discards the view so the next read of Items
 * rebuilds it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public class ItemSelectionViewModel<T> : ItemSelectionViewModelBase<T>
    {
        private ICollectionView itemsView;

        public override IEnumerable Items
        {
            get
            {
                return this.ItemsView;
            }
        }

        protected ICollectionView ItemsView
        {
            get
            {
                if (this.itemsView == null)
                {
                    this.InitializeCollectionView();
                }

                return this.itemsView;
            }
        }

        protected virtual Predicate<T> ItemsFilter
        {
            get
            {
                return null;
            }
        }

        protected virtual ICollectionView CreateCollectionView(IEnumerable source)
        {
            return CollectionViewSource.GetDefaultView(source);
        }

        private void InitializeCollectionView()
        {
            this.itemsView = this.CreateCollectionView(this.ProtectedItems);

            // handle sortable items
            if (typeof(IComparable).IsAssignableFrom(typeof(T)))
            {
                // A SortDescription with no property name sorts the items themselves, in ascending
                // order, through their IComparable implementation.
                this.itemsView.SortDescriptions.Add(new SortDescription());
            }

            this.SetItemsViewFilter();
        }

        private void SetItemsViewFilter()
        {
            if (this.ItemsFilter != null)
            {
                // ItemsFilter is read again on every evaluation and each item is cast to T, so the
                // view must hold only T instances.
                this.ItemsView.Filter = (item) => this.ItemsFilter((T)item);
            }
        }

        protected void OnItemsFilterUpdated()
        {
            // Clearing Filter and assigning it again makes the view re-evaluate every item against
            // the current ItemsFilter.
            this.ItemsView.Filter = null;
            this.SetItemsViewFilter();
        }

        protected void Reset()
        {
            this.itemsView = null;
            this.RaisePropertyChanged(() => this.Items);
        }
    }
}
