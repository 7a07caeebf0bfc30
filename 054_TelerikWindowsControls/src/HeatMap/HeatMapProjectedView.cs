/*
 * Wraps a source collection as a view of HeatMapItem projections and turns property changes on
 * those items into events that carry the item's row index. The current header path and value path
 * set are given to each item as it is added, and the setters push new values to items already
 * present. A dictionary from item to position stays in step with the view's own CollectionChanged
 * notifications. This lets a property change be reported by index without searching the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
namespace Telerik.Windows.Controls.HeatMap
{
    internal class HeatMapProjectedView : ObservableProjectedView<HeatMapItem>
    {

        private string headerPath;
        private HashSet<string> valuePaths;

        /// <summary>
        /// Maps each projected item to its current position. It is rebuilt on Reset and shifted in
        /// place on Add and Remove.
        /// </summary>
        private Dictionary<HeatMapItem, int> projectedItemToIndex;

        public HeatMapProjectedView(IEnumerable sourceCollection)
            : base(sourceCollection)
        {
            this.projectedItemToIndex = new Dictionary<HeatMapItem, int>();
            // Fills the map from whatever items the view already holds once the base constructor
            // has run, before later changes start updating it.
            this.RecalculateProjectedItemToRowIndexes();
            this.CollectionChanged += this.OnCollectionChanged;
        }

        public event EventHandler<HeatMapItemValueChangedEventArgs> HeatMapDataItemValueChanged;

        public event EventHandler<HeatMapItemHeaderChangedEventArgs> HeatMapDataItemHeaderChanged;

        public string HeaderPath
        {
            get
            {
                return this.headerPath;
            }
            set
            {
                if (this.headerPath != value)
                {
                    this.headerPath = value;
                    // Items already in the view get the new path here; items added later get it in
                    // OnItemAdded.
                    foreach (HeatMapItem projectedItem in this)
                    {
                        projectedItem.HeaderPath = this.headerPath;
                    }
                }
            }
        }

        public HashSet<string> GetValuePaths()
        {
            if (this.valuePaths == null)
            {
                return null;
            }

            // Returns a new set with the same contents, so changes a caller makes to it do not
            // reach the view's own set.
            return new HashSet<string>(this.valuePaths);
        }

        public void SetValuePaths(HashSet<string> newValuePaths)
        {
            // This is a reference comparison, so a different set instance with equal contents
            // still counts as a change and is pushed to every item.
            if (this.valuePaths != newValuePaths)
            {
                this.valuePaths = newValuePaths;
                foreach (HeatMapItem projectedItem in this)
                {
                    projectedItem.ValuePathsSet = this.valuePaths;
                }
            }
        }

        protected override void OnItemAdded(HeatMapItem projectedItem)
        {
            projectedItem.HeaderPath = this.HeaderPath;
            projectedItem.ValuePathsSet = this.GetValuePaths();
            // Without this subscription, item property changes would never become
            // HeatMapDataItemValueChanged or HeatMapDataItemHeaderChanged events.
            projectedItem.PropertyChanged += this.ProjectedItem_PropertyChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // An insert shifts every later item, so all positions from the insertion point
                    // to the end are rewritten. For example, inserting at 2 into five items (now
                    // six) rewrites indexes 2 through 5.
                    for (int i = e.NewStartingIndex; i < this.Count; i++)
                    {
                        this.projectedItemToIndex[this[i]] = i;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        this.projectedItemToIndex.Remove(((HeatMapItem)e.OldItems[i]));
                    }
                    // Later items move down after a removal. For example, removing index 1 from
                    // four items leaves three, and indexes 1 and 2 are rewritten.
                    for (int i = e.OldStartingIndex; i < this.Count; i++)
                    {
                        this.projectedItemToIndex[this[i]] = i;
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    {
                        // A replacement keeps the position, so the new item takes over the old
                        // item's index.
                        int index = this.projectedItemToIndex[(HeatMapItem)e.OldItems[0]];
                        var oldItem = (HeatMapItem)e.OldItems[0];
                        var newItem = (HeatMapItem)e.NewItems[0];
                        this.projectedItemToIndex.Remove(oldItem);
                        this.projectedItemToIndex[newItem] = index;
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.RecalculateProjectedItemToRowIndexes();
                    break;
            }
        }

        private void RecalculateProjectedItemToRowIndexes()
        {
            this.projectedItemToIndex.Clear();

            for (int i = 0; i < this.Count; i++)
            {
                this.projectedItemToIndex[this[i]] = i;
            }
        }

        private void ProjectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Value paths are checked first. A property named "Header" that is also a value path
            // raises a value change, not a header change.
            if (this.valuePaths != null && this.valuePaths.Contains(e.PropertyName))
            {
                string valuePath = e.PropertyName;
                var item = (HeatMapItem)sender;
                int index = this.projectedItemToIndex[item];
                this.RaiseHeatMapDataItemValueChanged(index, valuePath);
            }
            else if (e.PropertyName == "Header")
            {
                var item = (HeatMapItem)sender;
                int index = this.projectedItemToIndex[item];
                this.RaiseHeatMapDataItemHeaderChanged(index);
            }
        }

        private void RaiseHeatMapDataItemValueChanged(int index, string valuePath)
        {
            // With no subscribers, nothing is raised and the index lookup result is simply
            // dropped.
            if (this.HeatMapDataItemValueChanged != null)
            {
                this.HeatMapDataItemValueChanged(this, new HeatMapItemValueChangedEventArgs(index, valuePath));
            }
        }

        private void RaiseHeatMapDataItemHeaderChanged(int index)
        {
            if (this.HeatMapDataItemHeaderChanged != null)
            {
                this.HeatMapDataItemHeaderChanged(this, new HeatMapItemHeaderChangedEventArgs(index));
            }
        }
    }
}
