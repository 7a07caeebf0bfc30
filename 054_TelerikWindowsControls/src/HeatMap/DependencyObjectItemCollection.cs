/*
 * Forwards property changes of the items it holds as one ItemChanged event carrying the item and
 * the property name. It hooks each item's PropertyChanged as the item is added and unhooks it as
 * the item leaves. Reset notifications carry no old items, so after every change it keeps a
 * snapshot of the contents. On a Reset it uses that snapshot to unhook the old items, then hooks
 * the current ones, and only then raises Resetting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
	/// <summary>
	/// Generic implementation of an ObservableCollection that reports changes to its items' properties.
	/// </summary>
    public class DependencyObjectItemCollection<TItem> : DependencyObjectCollection<TItem>, INotifyItemChanged 
		where TItem : InheritanceContextPropagator, INotifyPropertyChanged
	{
		/// <summary>
		/// Contents as of the last collection change; on a Reset this is the only record of which
		/// items still hold a handler to unhook.
		/// </summary>
		private List<TItem> collectionCopy;

		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyObjectItemCollection&lt;TItem&gt;"/> class.
		/// </summary>
		public DependencyObjectItemCollection()
		{
			this.collectionCopy = new List<TItem>();
			((INotifyCollectionChanged)this).CollectionChanged += this.ItemsCollection_CollectionChanged;
		}

		/// <summary>
		/// Occurs when a property of an item contained in this collection changes.
		/// </summary>
		public event EventHandler<ItemChangedEventArgs> ItemChanged;

		/// <summary>
		/// Raised after a Reset has rehooked the handlers; its arguments carry the items held
		/// before the reset.
		/// </summary>
		internal event EventHandler<ItemsResettingEventArgs<TItem>> Resetting;

		private void ItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					for (int i = 0; i < e.NewItems.Count; i++)
					{
                        var newItem = (TItem)e.NewItems[i];
						newItem.PropertyChanged += this.Item_PropertyChanged;
					}

					break;

				case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        var oldItem = (TItem)e.OldItems[i];
                        oldItem.PropertyChanged -= this.Item_PropertyChanged;
                    }

					break;

				// Moves the handler from the replaced item to the item that now takes its place.
				case NotifyCollectionChangedAction.Replace:
                    var oldReplacedItem = (TItem)e.OldItems[0];
                    oldReplacedItem.PropertyChanged -= this.Item_PropertyChanged;

                    var newReplacedItem = (TItem)e.NewItems[0];
                    newReplacedItem.PropertyChanged += this.Item_PropertyChanged;

					break;

				case NotifyCollectionChangedAction.Reset:
		            // The old items are unhooked first, so an item that survives the reset is
		            // hooked again only once.
		            foreach (var item in this.collectionCopy)
		            {
                        item.PropertyChanged -= this.Item_PropertyChanged;
		            }

		            foreach (var newItem in this)
		            {
		                newItem.PropertyChanged += this.Item_PropertyChanged;
		            }

					break;
			}

			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// This runs before the snapshot is refreshed below, so subscribers get the
				// contents from before the reset.
				this.RaiseResetting();
			}

			// The snapshot is refreshed after every action, so the next Reset sees the current
			// contents.
			this.collectionCopy = new List<TItem>(this);
		}

		private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this.ItemChanged != null)
			{
				// The sender passed on is the changed item, not this collection.
				this.ItemChanged(this, new ItemChangedEventArgs(sender, e.PropertyName));
			}
		}

		private void RaiseResetting()
		{
			if (this.Resetting != null)
			{
				this.Resetting(this, new ItemsResettingEventArgs<TItem>(this.collectionCopy));
			}
		}
	}
}
