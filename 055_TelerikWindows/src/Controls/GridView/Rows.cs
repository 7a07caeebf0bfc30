using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Class responsible for improving the performance of data retrieval operation
    /// in terms of complexity, by caching rows.
    /// </summary>
    internal sealed class Rows : IDisposable
    {
        #region Fields

        /// <summary>
        /// The grid's source data; its CollectionChanged and GroupCollectionChanged events drive
        /// cache invalidation here.
        /// </summary>
        private readonly DataItemCollection dataItemCollection;
        private readonly Func<IGroup, bool> isGroupExpandedFunc;        
        private readonly Func<bool> isNewRowVisibleFunc;        
        private readonly bool showGroupFooters;
        /// <summary>
        /// Caches visible row counts per group; entries go stale when a group expands, collapses or
        /// its items change, so callers must remove them.
        /// </summary>
        private readonly Dictionary<IGroup, int> groupToRowCountCache = new Dictionary<IGroup, int>();
        private readonly Action<NotifyGroupCollectionChangedEventArgs> groupCollectionChanged;
        private readonly Action<NotifyCollectionChangedEventArgs> itemsCollectionChanged;
        /// <summary>
        /// Maps row items to the last index they were read at. In grouped mode IndexOf relies only
        /// on this map, so an item that was never read reports -1.
        /// </summary>
        private readonly Dictionary<object, int> rowItemToIndexCache = new Dictionary<object, int>();

        #endregion

        #region Constructors

        public Rows(
            DataItemCollection dataItemCollection,
            Func<IGroup, bool> isGroupExpandedFunc,
            bool showGroupFooters,            
            Action<NotifyGroupCollectionChangedEventArgs> groupCollectionChanged,
            Action<NotifyCollectionChangedEventArgs> itemsCollectionChanged,            
            Func<bool> isNewRowVisibleFunc)
        {
            this.dataItemCollection = dataItemCollection;
            // Subscribed here and removed in Dispose; without Dispose this instance stays
            // reachable from the collection's events.
            this.dataItemCollection.CollectionChanged += this.OnDataItemCollectionCollectionChanged;
            this.dataItemCollection.GroupCollectionChanged += this.OnDataItemCollectionGroupCollectionChanged;

            this.isGroupExpandedFunc = isGroupExpandedFunc;
            this.showGroupFooters = showGroupFooters;
            this.groupCollectionChanged = groupCollectionChanged;
            this.itemsCollectionChanged = itemsCollectionChanged;        
            this.isNewRowVisibleFunc = isNewRowVisibleFunc;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Retrieves the backing memory store for caching group to row count.
        /// All consumers of this cache should adjust the cached values to
        /// avoid stale data behavior.
        /// </summary>
        public Dictionary<IGroup, int> GroupToRowCountCache
        {
            get
            {
                return this.groupToRowCountCache;
            }
        }

        /// <summary>
        /// Retrieves the row at a given index.
        /// </summary>
        /// <param name="index">The index.</param>
        public object this[int index]
        {
            get
            {
				object rowItem = null;

                if (this.dataItemCollection.IsGrouped)
                {
                    // In grouped mode the index counts group headers, expanded items and, when
                    // enabled, footers, so it is not an index into the flat item list.
                    rowItem = this.dataItemCollection.CollectionView.RootQCVGGroup.GetRowAtIndex(index, this.isGroupExpandedFunc, this.showGroupFooters, this.groupToRowCountCache);
                }
                else
                {
                    rowItem = this.dataItemCollection[index];
                }

				if (rowItem != null)
				{
					// Records where the item was last seen so IndexOf can answer for grouped data
					// without walking the groups.
					this.rowItemToIndexCache[rowItem] = index;
				}

				return rowItem;
            }
        }

        public void Dispose()
        {
            this.dataItemCollection.CollectionChanged -= this.OnDataItemCollectionCollectionChanged;
            this.dataItemCollection.GroupCollectionChanged -= this.OnDataItemCollectionGroupCollectionChanged;

            this.InvalidateGroupToRowCountCache();
            this.InvalidateRowToIndexCache();
        }

        /// <summary>
        /// Invalidates row to index cache.
        /// </summary>
        public void InvalidateRowToIndexCache()
        {
            this.rowItemToIndexCache.Clear();
        }

        public void AddToRowItemToIndexCache(object rowItem, int index)
        {
            this.rowItemToIndexCache[rowItem] = index;
        }

        /// <summary>
        /// Invalidates group to row count cache.
        /// </summary>
        public void InvalidateGroupToRowCountCache()
        {
            this.groupToRowCountCache.Clear();
        }

        /// <summary>
        /// Removes the cached number of rows for the group, its ancestors and the root.
        /// </summary>
        public void UpdateGroupToRowCountCache(IGroup group)
        {
            // Copies the chain to a list first so that the removals cannot run during enumeration
            // of the parent chain.
            foreach (IGroup g in group.ParentsAndSelf().ToList())
            {
                this.groupToRowCountCache.Remove(g);
            }

            //Clean also the count from the root            
            this.groupToRowCountCache.Remove(this.dataItemCollection.CollectionView.RootQCVGGroup);
        }

        /// <summary>
        /// Calculates the number of rows.
        /// </summary>
        /// <remarks>This method may take long to run 
        /// since it (may) iterate over all the data items.</remarks>
        public int CalculateRowCount()
        {
            if (this.dataItemCollection.CollectionView == null)
            {
                // With no collection view there is nothing to count, so this returns 0 instead of
                // failing.
                return 0;
            }

            if (this.dataItemCollection.IsGrouped)
            {
                return this.dataItemCollection.CollectionView.RootQCVGGroup.GetRowCount(this.isGroupExpandedFunc, this.showGroupFooters, this.groupToRowCountCache);
            }
            else
            {
                return this.dataItemCollection.Count;
            }
        }

        /// <summary>
        /// Returns the index of the specified data row in a grouped or ungrouped scenario.
        /// </summary>
        /// <param name="row">The row to find the index.</param>
        public int IndexOf(object row)
        {
            if (this.dataItemCollection.IsGrouped)
            {
				int index = -1;
				// Grouped lookup depends only on earlier reads through the indexer or
				// GetRowItemsAtRange; the map is cleared on every item change.
				if (this.rowItemToIndexCache.TryGetValue(row, out index))
				{
					return index;
				}

				return -1;
            }
            else
            {
                return this.dataItemCollection.IndexOf(row);
            }
        }

        /// <summary>
        /// Gets the row index from the specified dataItem.
        /// </summary>
        public int GetRowIndexFromItem(object dataItem, IList<IGroup> parentsAndSelfGroups)
        {
			int index = -1;

            if (this.dataItemCollection.IsGrouped)
            {
                index = this.dataItemCollection.CollectionView.RootQCVGGroup.GetRowIndexFromItem(
                    dataItem, 
                    parentsAndSelfGroups, 
                    this.isGroupExpandedFunc,
                    this.showGroupFooters,
					this.groupToRowCountCache);
            }
            else
            {
                index = this.dataItemCollection.IndexOf(dataItem);
            }

            return index;
        }

        /// <summary>
        /// Gets the rows from the startIndex to the endIndex.
        /// </summary>
        /// <param name="startIndex">The index of the start row.</param>
        /// <param name="endIndex">The index of the end row.</param>        
        public IList<object> GetRowItemsAtRange(int startIndex, int endIndex)
        {
            IList<object> list = new List<object>();

            if (this.dataItemCollection.CollectionView == null)
            {
                return list;
            }

            if (this.dataItemCollection.IsGrouped)
            {
                // The count is inclusive: a start of 5 and an end of 9 request 5 rows.
                list = this.dataItemCollection.CollectionView.RootQCVGGroup.GetRowItemsAtRange(startIndex, endIndex - startIndex + 1, this.isGroupExpandedFunc, this.showGroupFooters, this.groupToRowCountCache);

                foreach (var item in list)
                {
					if (item != null)
					{
						// Each returned item is cached at its own position, since startIndex rises
						// by one per item.
						this.rowItemToIndexCache[item] = startIndex;
					}

                    startIndex++;
                }
            }
            else
            {                
                for (int i = startIndex; i <= endIndex; i++)
                {
                    object item = this.dataItemCollection[i];                    
                    if (this.ShouldSkipItem(item))
                    {
                        // Skipping the item being added widens the range by one, so the list still
                        // holds as many rows as were requested. The end can then move past the
                        // last item.
                        endIndex++;
                        continue;
                    }

                    list.Add(item);
                }
            }

            return list;
        }

        #endregion

        #region Non-public members

        private bool ShouldSkipItem(object item)
        {
            // The item being added only counts as a skipped row when the new row is shown
            // separately; otherwise it stays in the list.
            if (this.isNewRowVisibleFunc())
            {
                var newItem = this.dataItemCollection.CurrentAddItem;
                if (newItem != null)
                {
                    return object.Equals(item, newItem);
                }   
            }
            
            return false;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("groupToRowCountCache.Count: {0}", this.groupToRowCountCache.Count));
            sb.AppendLine(string.Format("rowToIndexCache.Count: {0}", this.rowItemToIndexCache.Count));

            return sb.ToString();
        }

        #endregion
        
        #region Event handlers

        private void OnDataItemCollectionGroupCollectionChanged(object sender, NotifyGroupCollectionChangedEventArgs e)
        {
            // Expanding or collapsing changes the counts of that group, its parents and the root,
            // so only those entries are dropped. Other changes are passed on and the cache is left as it is.
            if (e.Action == NotifyGroupCollectionChangedAction.ItemExpanded)
            {
                this.UpdateGroupToRowCountCache(e.AffectedGroup);
            }
            else
            {
                this.groupCollectionChanged(e);
            }
        }

        private void OnDataItemCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any item change can shift every row index, so both caches are cleared before the
            // change is passed on.
            this.InvalidateGroupToRowCountCache();
            this.InvalidateRowToIndexCache();

            // A Reset is not passed on to the items-changed callback; only the caches are cleared.
            if (e.Action != NotifyCollectionChangedAction.Reset)
            {
                this.itemsCollectionChanged(e);                
            }
        }

        #endregion
    }
}
