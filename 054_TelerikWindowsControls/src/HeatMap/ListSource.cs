/*
 * Presents a list of data items as a table of doubles. Each row is an item of a
 * HeatMapProjectedView built over ItemsSource, each column is one entry of the value-path
 * collection, and a cell is that item's value at that path converted to double. Item value changes
 * are re-raised as ValueChanged once per column using the path, header changes as HeaderChanged,
 * view collection changes as RowsChanged, and value-path collection changes as ColumnsChanged.
 * valuePathToColumnIndex lists every column position of each path, because a path may repeat, and
 * is kept in step with the collection on each change. The view receives only the distinct set of
 * paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Telerik.Windows.Controls.HeatMap
{
    internal class ListSource : ITableSource, IDisposable
    {
        private string headerPath;
        /// <summary>
        /// One entry per column; the same path may appear in several columns.
        /// </summary>
        private ObservableCollection<string> valuePaths;
        /// <summary>
        /// Maps a path to all its column indexes. For example, ["A","B","A"] gives A:[0,2] and
        /// B:[1]. It is null whenever valuePaths is null.
        /// </summary>
        private Dictionary<string, List<int>> valuePathToColumnIndex;
        /// <summary>
        /// Null while ItemsSource is null; RowsCount then reports 0.
        /// </summary>
        private HeatMapProjectedView projectedView;
        private IEnumerable itemsSource;

        public ListSource()
        {
            // Starts with an empty collection so ColumnsCount is 0 and the map exists. The Reset
            // raised here fires before any handler can be attached.
            this.SetValuePaths(new ObservableCollection<string>());
        }

        public virtual event EventHandler<ValueChangedEventArgs> ValueChanged;
        public event EventHandler<HeaderChangedEventArgs> HeaderChanged;
        public event EventHandler<TableChangedEventArgs> RowsChanged;
        public event EventHandler<TableChangedEventArgs> ColumnsChanged;

        public string HeaderPath
        {
            get
            {
                return this.headerPath;
            }

            set
            {
                // The ItemsSource setter also copies this path into a new view, so HeaderPath and
                // ItemsSource may be set in either order.
                if (this.headerPath != value)
                {
                    this.headerPath = value;
                    if (this.projectedView != null)
                    {
                        this.projectedView.HeaderPath = this.headerPath;
                    }
                }
            }
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return this.itemsSource;
            }

            set
            {
                if (this.itemsSource != value)
                {
                    // Handlers are detached before Dispose so the old view can no longer call back
                    // into this table.
                    if (this.projectedView != null)
                    {
                        this.projectedView.HeatMapDataItemValueChanged -= this.ProjectedView_ValueChanged;
                        this.projectedView.HeatMapDataItemHeaderChanged -= this.ProjectedView_HeaderChanged;
                        this.projectedView.CollectionChanged -= this.ProjectedView_CollectionChanged;
                        this.projectedView.Dispose();
                    }

                    this.itemsSource = value;
                    this.projectedView = null;
                    if (this.itemsSource != null)
                    {
                        this.projectedView = new HeatMapProjectedView(this.itemsSource);
                        this.projectedView.HeatMapDataItemValueChanged += this.ProjectedView_ValueChanged;
                        this.projectedView.HeatMapDataItemHeaderChanged += this.ProjectedView_HeaderChanged;
                        this.projectedView.CollectionChanged += this.ProjectedView_CollectionChanged;
                        this.projectedView.HeaderPath = this.headerPath;
                        if (this.valuePaths != null)
                        {
                            // The view gets a set, so each repeated path is observed only once.
                            this.projectedView.SetValuePaths(new HashSet<string>(this.valuePaths));
                        }
                    }

                    // Raised even when the new source is null, with start and count 0. Listeners
                    // rebuild from RowsCount and ColumnsCount.
                    this.RaiseRowsChanged(NotifyCollectionChangedAction.Reset, 0, 0);
                }
            }
        }

        public int RowsCount
        {
            get
            {
                if (this.projectedView == null)
                {
                    return 0;
                }

                return this.projectedView.Count;
            }
        }

        public int ColumnsCount
        {
            get
            {
                if (this.valuePaths == null)
                {
                    return 0;
                }

                return this.valuePaths.Count;
            }
        }

        public ObservableCollection<string> GetValuePaths()
        {
            return this.valuePaths;
        }

        public void SetValuePaths(ObservableCollection<string> newValuePaths)
        {
            // Compares references only. Edits to the same collection instance arrive through
            // ValuePaths_CollectionChanged instead.
            if (this.valuePaths != newValuePaths)
            {
                if (this.valuePaths != null)
                {
                    this.valuePaths.CollectionChanged -= this.ValuePaths_CollectionChanged;
                }

                this.valuePaths = newValuePaths;
                this.valuePathToColumnIndex = null;
                if (this.valuePaths != null)
                {
                    this.valuePathToColumnIndex = new Dictionary<string, List<int>>();
                    // Builds the map from scratch. For example, ["A","B","A"] gives A:[0,2] and
                    // B:[1].
                    for (int i = 0; i < this.valuePaths.Count; i++)
                    {
                        string path = this.valuePaths[i];
                        if (!this.valuePathToColumnIndex.ContainsKey(path))
                        {
                            this.valuePathToColumnIndex[path] = new List<int>();
                        }

                        this.valuePathToColumnIndex[path].Add(i);
                    }
                }

                if (this.valuePaths != null)
                {
                    this.valuePaths.CollectionChanged += this.ValuePaths_CollectionChanged;
                }

                if (this.projectedView != null && this.valuePaths != null)
                {
                    this.projectedView.SetValuePaths(new HashSet<string>(this.valuePaths));
                }

                // The -1 indexes carry no position; Reset listeners rebuild from the counts.
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
            }
        }

        /// <summary>
        /// Has no null check, so ItemsSource and value paths must be set and both indexes must be
        /// in range. A null or non-numeric value comes back as NaN through GetDoubleValue.
        /// </summary>
        public double GetValue(int rowIndex, int columnIndex)
        {
            string valuePath = this.valuePaths[columnIndex];
            double value = this.projectedView[rowIndex].GetDoubleValue(valuePath);

            return value;
        }

        public object GetDataItem(int rowIndex, int columnIndex)
        {
            if (this.projectedView == null)
            {
                throw new InvalidOperationException("An ItemsSource was not set and there are no data items. Make sure the ItemsSource is not null.");
            }

            return this.projectedView[rowIndex].DataItem;
        }

        public object GetRowHeader(int index)
        {
            if (this.projectedView == null)
            {
                throw new InvalidOperationException("An ItemsSource was not set and there are no row headers. Make sure the ItemsSource is not null.");
            }

            return this.projectedView[index].Header;
        }

        /// <summary>
        /// After this, projectedView and valuePaths are null, so RowsCount and ColumnsCount both
        /// read 0.
        /// </summary>
        public void Dispose()
        {
            if (this.projectedView != null)
            {
                this.projectedView.CollectionChanged -= this.ProjectedView_CollectionChanged;
                this.projectedView.HeatMapDataItemValueChanged -= this.ProjectedView_ValueChanged;
                this.projectedView.Dispose();
                this.projectedView = null;
            }

            if (this.valuePaths != null)
            {
                this.valuePaths.CollectionChanged -= this.ValuePaths_CollectionChanged;
                this.valuePaths = null;
            }
        }

        /// <summary>
        /// Because both are sets and hold no duplicates, equal counts plus every old string being
        /// found in the new set means the contents are equal.
        /// </summary>
        private static bool HashSetsContainSameStrings(HashSet<string> oldValuePathsSet, HashSet<string> newValuePathsSet)
        {
            if (oldValuePathsSet.Count != newValuePathsSet.Count)
            {
                return false;
            }

            foreach (string strValue in oldValuePathsSet)
            {
                if (newValuePathsSet.Contains(strValue) == false)
                {
                    return false;
                }
            }

            // they are equal
            return true;
        }

        private void RaiseValueChanged(int rowIndex, int columnIndex, double newValue)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new ValueChangedEventArgs(rowIndex, columnIndex, newValue));
            }
        }

        private void RaiseHeaderChanged(int rowIndex)
        {
            if (this.HeaderChanged != null)
            {
                this.HeaderChanged(this, new HeaderChangedEventArgs(rowIndex));
            }
        }

        private void RaiseRowsChanged(NotifyCollectionChangedAction action, int startIndex, int affectedElementsCount)
        {
            if (this.RowsChanged != null)
            {
                this.RowsChanged(this, new TableChangedEventArgs(action, startIndex, affectedElementsCount));
            }
        }

        private void RaiseColumnsChanged(NotifyCollectionChangedAction action, int startIndex, int affectedElementsCount)
        {
            if (this.ColumnsChanged != null)
            {
                this.ColumnsChanged(this, new TableChangedEventArgs(action, startIndex, affectedElementsCount));
            }
        }

        /// <summary>
        /// The value is converted once and then raised for every column that uses the path. For
        /// example, with paths ["A","B","A"], a change to A on item 3 raises (3,0) and (3,2). The
        /// lookup expects the path to be a key of the map.
        /// </summary>
        private void ProjectedView_ValueChanged(object sender, HeatMapItemValueChangedEventArgs e)
        {
            HeatMapItem dataItem = this.projectedView[e.Index];
            double newValue = dataItem.GetDoubleValue(e.ValuePath);
            
            // May be added more than once in the valuePaths
            foreach (int columnIndex in this.valuePathToColumnIndex[e.ValuePath])
            {
                this.RaiseValueChanged(e.Index, columnIndex, newValue);
            }
        }

        private void ProjectedView_HeaderChanged(object sender, HeatMapItemHeaderChangedEventArgs e)
        {
            HeatMapItem dataItem = this.projectedView[e.Index];
            this.RaiseHeaderChanged(e.Index);
        }

        /// <summary>
        /// Turns view collection changes into row events. A Replace is always reported as a single
        /// row at NewStartingIndex.
        /// </summary>
        private void ProjectedView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.RaiseRowsChanged(NotifyCollectionChangedAction.Add, e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.RaiseRowsChanged(NotifyCollectionChangedAction.Remove, e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    this.RaiseRowsChanged(NotifyCollectionChangedAction.Replace, e.NewStartingIndex, 1);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.RaiseRowsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
                    break;
            }
        }

        private void ValuePaths_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // In each case the map and the view's paths are updated before the event is raised, so
            // ColumnsChanged handlers see bookkeeping that already matches the new collection.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.ValuePaths_CollectionChanged_ItemsAdded(e);
                    this.RaiseColumnsChanged(NotifyCollectionChangedAction.Add, e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.ValuePaths_CollectionChanged_ItemsRemoved(e);
                    this.RaiseColumnsChanged(NotifyCollectionChangedAction.Remove, e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    this.ValuePaths_CollectionChanged_ItemsReplaced(e);
                    this.RaiseColumnsChanged(NotifyCollectionChangedAction.Replace, e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.ValuePaths_CollectionChanged_ItemsReset();
                    this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
                    break;
            }
        }

        private void ValuePaths_CollectionChanged_ItemsAdded(NotifyCollectionChangedEventArgs e)
        {
            HashSet<string> oldValuePathsSet;

            // The whole distinct set is sent to the view again only when at least one added path
            // is not observed yet. Adding a path that is already present leaves the view
            // untouched.
            if (this.projectedView != null)
            {
                oldValuePathsSet = this.projectedView.GetValuePaths();
                bool newValuePathsSetIsAlreadyInitialized = true;
                foreach (string newItem in e.NewItems)
                {
                    if (!oldValuePathsSet.Contains(newItem))
                    {
                        newValuePathsSetIsAlreadyInitialized = false;
                        break;
                    }
                }

                if (!newValuePathsSetIsAlreadyInitialized)
                {
                    this.projectedView.SetValuePaths(new HashSet<string>(this.valuePaths));
                }
            }

            // Existing indexes are shifted before the new entries are recorded, so the new entries
            // are not shifted. For example, with ["A","B"], inserting "C" at 1 moves B from 1 to 2
            // and then records C at 1.
            foreach (List<int> columns in this.valuePathToColumnIndex.Values)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i] >= e.NewStartingIndex)
                    {
                        columns[i] += e.NewItems.Count;
                    }
                }
            }

            for (int addedItemIndex = 0; addedItemIndex < e.NewItems.Count; addedItemIndex++)
            {
                string addedPath = (string)e.NewItems[addedItemIndex];
                if (!this.valuePathToColumnIndex.ContainsKey(addedPath))
                {
                    this.valuePathToColumnIndex[addedPath] = new List<int>();
                }

                this.valuePathToColumnIndex[addedPath].Add(e.NewStartingIndex + addedItemIndex);
            }
        }

        private void ValuePaths_CollectionChanged_ItemsRemoved(NotifyCollectionChangedEventArgs e)
        {
            // For each removed path, only its indexes inside the removed range are taken. For
            // example, removing the "A" at 2 from ["A","B","A"] touches A:[0,2] only at 2.
            foreach (string oldItem in e.OldItems)
            {
                var indexesForRemovedPath = new List<int>();
                foreach (int index in this.valuePathToColumnIndex[oldItem])
                {
                    if (index >= e.OldStartingIndex && index < e.OldStartingIndex + e.OldItems.Count)
                    {
                        indexesForRemovedPath.Add(index);
                    }
                }

                foreach (int index in indexesForRemovedPath)
                {
                    // When the index is the path's last column, the key is dropped and the view
                    // gets the reduced distinct set. Otherwise only that index is removed and the
                    // view's set stays the same.
                    if (this.valuePathToColumnIndex[oldItem].Count == 1)
                    {
                        this.valuePathToColumnIndex.Remove(oldItem);

                        if (this.projectedView != null)
                        {
                            this.projectedView.SetValuePaths(new HashSet<string>(this.valuePaths));
                        }
                    }
                    else
                    {
                        this.valuePathToColumnIndex[oldItem].Remove(index);
                    }
                }
            }

            // Indexes after the removed range move down by its length. For example, removing index
            // 1 from ["A","B","A","C"] turns A:[0,2] into [0,1] and C:[3] into [2].
            foreach (List<int> columns in this.valuePathToColumnIndex.Values)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i] >= e.OldStartingIndex + e.OldItems.Count)
                    {
                        columns[i] -= e.OldItems.Count;
                    }
                }
            }
        }

        private void ValuePaths_CollectionChanged_ItemsReplaced(NotifyCollectionChangedEventArgs e)
        {
            // The items are object-typed, so == compares references here; replacing an entry with
            // the same object changes no mapping.
            if (e.NewItems.Count == 1 && e.OldItems.Count == 1 && e.NewItems[0] == e.OldItems[0])
            {
                return; // the index of this item is irrelevant as we are just switching values
            }

            foreach (string oldItem in e.OldItems)
            {
                if (this.valuePathToColumnIndex[oldItem].Count == 1)
                {
                    this.valuePathToColumnIndex.Remove(oldItem);
                }
                else
                {
                    // The old path loses the replaced position, or its key if that was its only
                    // column.
                    this.valuePathToColumnIndex[oldItem].Remove(e.NewStartingIndex);
                }
            }

            foreach (string newItem in e.NewItems)
            {
                if (!this.valuePathToColumnIndex.ContainsKey(newItem))
                {
                    this.valuePathToColumnIndex[newItem] = new List<int>();
                }

                this.valuePathToColumnIndex[newItem].Add(e.NewStartingIndex);
            }

            // The view is updated only if the distinct set changes. For example, replacing "B"
            // with "A" in ["A","B"] shrinks {A,B} to {A}, while swapping two paths that already
            // exist changes nothing.
            if (this.projectedView != null)
            {
                var oldValuePathsSet = this.projectedView.GetValuePaths();

                var newValuePathsSet = new HashSet<string>(this.valuePaths);
                if (!HashSetsContainSameStrings(oldValuePathsSet, newValuePathsSet))
                {
                    this.projectedView.SetValuePaths(newValuePathsSet);
                }
            }
        }

        private void ValuePaths_CollectionChanged_ItemsReset()
        {
            // Rebuilds the map the same way SetValuePaths does, because a Reset gives no details
            // about which entries changed.
            this.valuePathToColumnIndex = new Dictionary<string, List<int>>();
            int index = 0;
            foreach (string valuePath in this.valuePaths)
            {
                if (!this.valuePathToColumnIndex.ContainsKey(valuePath))
                {
                    this.valuePathToColumnIndex[valuePath] = new List<int>();
                }

                this.valuePathToColumnIndex[valuePath].Add(index);
                index++;
            }

            if (this.projectedView != null)
            {
                this.projectedView.SetValuePaths(new HashSet<string>(this.valuePaths));
            }
        }
    }
}
