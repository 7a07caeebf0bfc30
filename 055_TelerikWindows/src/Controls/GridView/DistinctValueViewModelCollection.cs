/*
 * Keeps a list of DistinctValueViewModel items mirrored from a source sequence, building each item
 * through a callback supplied at construction. SetSource adds view models for the source's items
 * and, when the source raises collection-change notifications, subscribes through a Listener so
 * that later changes are replayed here. Add and Remove notifications are applied item by item,
 * while Reset, Replace and Move rebuild the whole list from the sender. Each SetSource call
 * disposes the previous subscription first, so only the latest source is tracked.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using Telerik.Windows.Data;

    internal class DistinctValueViewModelCollection : ObservableItemCollection<DistinctValueViewModel>
    {
        /// <summary>
        /// Turns one raw source item into its view model; the initial fill, inserts and rebuilds
        /// all go through it.
        /// </summary>
        private readonly Func<object, DistinctValueViewModel> createDistinctValueViewModelCallback;

        /// <summary>
        /// Subscription to the current source's CollectionChanged; null when no source was set or
        /// the source does not notify.
        /// </summary>
        private Listener<INotifyCollectionChanged, NotifyCollectionChangedEventArgs> sourceListener;

        public DistinctValueViewModelCollection(Func<object, DistinctValueViewModel> createDistinctValueViewModelCallback)
        {
            if (createDistinctValueViewModelCallback == null)
            {
                throw new ArgumentNullException("createDistinctValueViewModelCallback");
            }

            this.createDistinctValueViewModelCallback = createDistinctValueViewModelCallback;
        }

        public void SetSource(IEnumerable source)
        {
            // Disposing the old listener first stops a previously set source from still pushing
            // its changes into this collection.
            if (this.sourceListener != null)
            {
                this.sourceListener.Dispose();
                this.sourceListener = null;
            }

            this.AddRangeFromSource(source);

            // A plain enumerable is copied once; only a notifying source is followed afterwards.
            INotifyCollectionChanged observableSource = source as INotifyCollectionChanged;
            if (observableSource != null)
            {
                this.sourceListener = new Listener<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>("CollectionChanged", observableSource, this.OnSourceCollectionChanged);
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Replace and Move are not applied in place: the list is cleared and rebuilt from
                // the sender, so every view model is created anew by the callback.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    this.Clear();
                    this.AddRangeFromSource(sender as IEnumerable);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    this.Insert(e.NewItems, e.NewStartingIndex);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    this.Remove(e.OldItems);
                    break;
            }
        }

        /// <summary>
        /// View models are collected in a temporary list before AddRange, so if enumeration or the
        /// callback throws, the catch returns and nothing is added rather than only part of the
        /// source.
        /// </summary>
        private void AddRangeFromSource(IEnumerable source)
        {
            if (source == null)
            {
                return;
            }

            var tempList = new List<DistinctValueViewModel>();

            try
            {
                foreach (var item in source)
                {
                    tempList.Add(this.createDistinctValueViewModelCallback(item));
                }
            }
            catch (Exception)
            {
                return;
            }

            this.AddRange(tempList);
        }

        /// <summary>
        /// New items go to consecutive positions, e.g. two items at index 3 land at 3 and 4. An
        /// index outside 0..Count (such as -1 when the source reports no position), or an
        /// ArgumentOutOfRangeException from the insert, makes that item append at the end instead.
        /// </summary>
        private void Insert(IEnumerable newItems, int startingIndex)
        {
            foreach (var item in newItems)
            {
                var dvvm = this.createDistinctValueViewModelCallback(item);

                try
                {
                    if (startingIndex >= 0 && startingIndex <= this.Count)
                    {
                        this.Insert(startingIndex++, dvvm);
                    }
                    else
                    {
                        this.Add(dvvm);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    this.Add(dvvm);
                }
            }
        }

        private void Remove(IEnumerable items)
        {
            // Pairs every removed item with every view model and keeps those whose descriptor
            // Value matches the item; == on object operands compares references, not values.
            var vmItemsToRemove = from item in items.OfType<object>()
                                  from dvvm in this
                                  select new { item, dvvm } into b
                                  where ((FilterDescriptor)b.dvvm.FilterDescriptor).Value == b.item
                                  select b.dvvm;
            // ToList runs the query to completion before removal starts, so the query is not
            // enumerated while this collection is being changed.
            this.RemoveItems(vmItemsToRemove.ToList());
        }
    }
}
