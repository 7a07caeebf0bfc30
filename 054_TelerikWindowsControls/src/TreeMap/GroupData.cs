/*
 * Wraps either a QueryableCollectionViewGroup or one raw data item under it as a node of the
 * TreeMap data tree. Building from a group walks it recursively: each subgroup becomes a child
 * node that is also kept in Subgroups, and the items of a bottom-level group become leaf nodes
 * whose value is read through ValuePath. A group node takes its Value from the group's first
 * aggregate result and keeps it current through a PropertyChanged handler. A CollectionChanged
 * handler on the group's items adds, removes or clears child nodes, and Clear detaches these
 * handlers down the whole subtree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents an item in the tree structure provided to the TreeMap
    /// when its visualization is grouped.
    /// </summary>
    public class GroupData : TreeMapData
    {
        /// <summary>
        /// The group behind this node; it is null for leaf nodes and after Clear. Assign it only
        /// through the Group property so the event handlers move with it.
        /// </summary>
        private QueryableCollectionViewGroup qcvGroup;
        /// <summary>
        /// Holds only the child nodes made from subgroups, alongside Children, so ClearChildren and
        /// removals can reach them to clear them recursively.
        /// </summary>
        private List<GroupData> subgroups = new List<GroupData>();
        /// <summary>
        /// Backing value for group nodes, copied from the aggregate result; leaf nodes never use
        /// it.
        /// </summary>
        private double groupDataValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupData"/> class.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth at which this item will be positioned.</param>
        public GroupData(object dataItem, string valuePath, int depth)
        {
            // Setting DataItem runs OnDataItemChanged in the base class, which subscribes to the
            // item's PropertyChanged and builds cached getters; for group items the overrides
            // below skip building the getters.
            this.DataItem = dataItem;
            this.ValuePath = valuePath;
            this.Depth = depth;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupData"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        public GroupData(QueryableCollectionViewGroup group, string valuePath, int depth)
            : this((object)group, valuePath, depth)
        {
            // Group must be set before ProcessChildren and GetAggregateResult, since both read it;
            // the setter also subscribes to the group's items and its aggregate result.
            this.Group = group;
            // Children are built while this node's LabelPath and ToolTipPath are still null; a
            // later ConfigureItem call on this node pushes the real settings down to them.
            this.Children = this.ProcessChildren(this.Group);
            this.GroupLevel = this.Group.Level;

            if (this.Group.Key != null)
            {
                this.GroupKey = this.Group.Key.ToString();
            }

            // Set once from the children built above; GroupItemsChanged later changes Children
            // without touching this flag.
            this.HasChildren = this.GetChildrenIntern().Any();

            // A group with no aggregate functions gives null here, so Value stays at its default
            // of 0.
            AggregateResult result = this.GetAggregateResult();
            if (result != null)
            {
                this.Value = Convert.ToDouble(result.Value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupData"/> class.
        /// A constructor that initializes the first group level.
        /// </summary>
        /// <param name="rootGroup">The root group.</param>
        /// <param name="valuePath">The value path.</param>
        public GroupData(QueryableCollectionViewGroupRoot rootGroup, string valuePath)
            : this(rootGroup, valuePath, -1)
        {
        }

        /// <summary>
        /// Gets or sets the group level.
        /// </summary>
        /// <value>The group level.</value>
        public int GroupLevel { get; internal set; }

        /// <summary>
        /// Gets or sets the group key.
        /// </summary>
        /// <value>The group key.</value>
        public string GroupKey { get; internal set; }

        /// <summary>
        /// Gets the value of this instance.
        /// </summary>
        /// <value>The value of this instance.</value>
        public override double Value
        {
            // Group nodes return the stored aggregate value. Leaf nodes read ValuePath from their
            // item through the cached getter and convert the result with the invariant culture, so
            // the string "12.5" gives 12.5 whatever the UI culture is.
            get
            {
                if (this.DataItem is QueryableCollectionViewGroup)
                {
                    return this.groupDataValue;
                }
                if (this.DataItem == null || this.ValuePath == null)
                {
                    return 0d;
                }

                var valueObject = this.GetDataItemValue(this.ValuePath);

                try
                {
                    return Convert.ToDouble(valueObject, CultureInfo.InvariantCulture);
                }
                catch (InvalidCastException)
                {
                    // A value that cannot be converted maps to 0, and so does text that is not a
                    // number or is out of range.
                    return 0d;
                }
                catch (FormatException)
                {
                    return 0d;
                }
                catch (OverflowException)
                {
                    return 0d;
                }
            }

            set
            {
                // Only group nodes store a value; a leaf's value changes only through its data
                // item.
                if (!(this.DataItem is QueryableCollectionViewGroup))
                {
                    throw new InvalidOperationException("Use ValuePath instead");
                }

                // Equal values return early, so a SumChanged notification that leaves the number
                // unchanged raises no PropertyChanged.
                if (this.groupDataValue == value)
                {
                    return;
                }

                this.groupDataValue = value;
                this.OnPropertyChanged(ValuePropertyName);
            }
        }

        internal IList<GroupData> Subgroups
        {
            get
            {
                return this.subgroups;
            }
        }

        internal QueryableCollectionViewGroup Group
        {
            get
            {
                return this.qcvGroup;
            }

            // Detaches from the old group's items and aggregate result before attaching to the new
            // one. Assigning null therefore only detaches.
            set
            {
                if (this.qcvGroup == value)
                {
                    return;
                }

                if (this.qcvGroup != null)
                {
                    this.DetachItemsChanged(this.qcvGroup.Items);
                    this.DetachAggregateResultChanged(this.GetAggregateResult());
                }

                this.qcvGroup = value;

                if (this.qcvGroup != null)
                {
                    this.AttachItemsChanged(this.qcvGroup.Items);
                    this.AttachAggregateResultChanged(this.GetAggregateResult());
                }
            }
        }

        /// <summary>
        /// Detaches this node from its group first, then empties its subtree.
        /// </summary>
        internal void Clear()
        {
            this.Group = null;
            this.ClearChildren();
        }

        internal void ClearChildren()
        {
            // Subgroup nodes are cleared recursively before the lists are emptied, so every
            // descendant group node also drops its handlers.
            foreach (var item in this.Subgroups)
            {
                item.Clear();
            }

            if (this.Subgroups.Count > 0)
            {
                this.Subgroups.Clear();
            }

            var childrenList = this.GetChildrenIntern();
            if (childrenList.Count > 0)
            {
                childrenList.Clear();
            }
        }

        /// <summary>
        /// Copies label and tooltip settings to this node and recursively to every existing child;
        /// on leaf nodes, setting LabelPath and ToolTipPath also builds their getters. The cast to
        /// GroupData holds because every child is made by GetChild.
        /// </summary>
        internal void ConfigureItem(string labelPath, string labelFormat, string toolTipPath, string toolTipFormat, DataTemplate toolTipTemplate)
        {
            this.LabelPath = labelPath;
            this.LabelFormat = labelFormat;
            this.ToolTipPath = toolTipPath;
            this.ToolTipFormat = toolTipFormat;
            this.ToolTipTemplate = toolTipTemplate;

            foreach (GroupData item in this.Children)
            {
                item.ConfigureItem(labelPath, labelFormat, toolTipPath, toolTipFormat, toolTipTemplate);
            }
        }

        /// <summary>
        /// Group nodes build no label, tooltip or value getters; a group node's Value comes from
        /// the aggregate result and its key is exposed as GroupKey.
        /// </summary>
        internal override void CreateLabelAccessFunc()
        {
            if (this.DataItem is QueryableCollectionViewGroup)
            {
                return;
            }

            base.CreateLabelAccessFunc();
        }

        internal override void CreateTooltipAccessFunc()
        {
            if (this.DataItem is QueryableCollectionViewGroup)
            {
                return;
            }

            base.CreateTooltipAccessFunc();
        }

        internal override void CreateValueAccessFunc()
        {
            if (this.DataItem is QueryableCollectionViewGroup)
            {
                return;
            }

            base.CreateValueAccessFunc();
        }

        /// <summary>
        /// Gets the child.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        internal virtual GroupData GetChild(object group, string valuePath, int depth)
        {
            // Virtual factory for child nodes; PivotMapGroupData overrides both overloads so that
            // its whole tree consists of PivotMapGroupData nodes.
            return new GroupData(group, valuePath, depth);
        }

        /// <summary>
        /// Gets the child.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        internal virtual GroupData GetChild(QueryableCollectionViewGroup group, string valuePath, int depth)
        {
            return new GroupData(group, valuePath, depth);
        }

        /// <summary>
        /// Only the first aggregate result counts; with several aggregate functions defined, the
        /// one listed first drives Value. Returns null when there are none. qcvGroup must not be
        /// null here.
        /// </summary>
        private AggregateResult GetAggregateResult()
        {
            if (this.qcvGroup.AggregateResults.Count == 0)
            {
                return null;
            }

            var sum = this.qcvGroup.AggregateResults[0];
            return sum;
        }

        /// <summary>
        /// This helper and the three after it do nothing on null, because GetAggregateResult
        /// returns null for groups without aggregates. Removing a newly created delegate works
        /// because delegate equality compares target and method.
        /// </summary>
        private void AttachItemsChanged(INotifyCollectionChanged group)
        {
            if (group == null)
            {
                return;
            }

            group.CollectionChanged += new NotifyCollectionChangedEventHandler(this.GroupItemsChanged);
        }

        private void AttachAggregateResultChanged(INotifyPropertyChanged result)
        {
            if (result == null)
            {
                return;
            }

            result.PropertyChanged += new PropertyChangedEventHandler(this.SumChanged);
        }

        private void DetachItemsChanged(INotifyCollectionChanged group)
        {
            if (group == null)
            {
                return;
            }

            group.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.GroupItemsChanged);
        }

        private void DetachAggregateResultChanged(INotifyPropertyChanged result)
        {
            if (result == null)
            {
                return;
            }

            result.PropertyChanged -= new PropertyChangedEventHandler(this.SumChanged);
        }

        /// <summary>
        /// A group with subgroups yields one node per subgroup, and a bottom-level group yields one
        /// leaf node per item, so a node's children are never a mix of both kinds.
        /// </summary>
        private IEnumerable<TreeMapData> ProcessChildren(QueryableCollectionViewGroup group)
        {
            ObservableCollection<TreeMapData> children = new ObservableCollection<TreeMapData>();
            if (group != null && group.HasSubgroups)
            {
                children.AddRange(this.ProcessSubgroups(group.Subgroups));
            }
            else
            {
                foreach (var item in group.Items)
                {
                    TreeMapData data = this.CreateItem(item);
                    children.Add(data);
                }
            }

            return children;
        }

        private IEnumerable<TreeMapData> ProcessSubgroups(IEnumerable<IGroup> subgroupsToProcess)
        {
            ObservableCollection<TreeMapData> children = new ObservableCollection<TreeMapData>();
            foreach (var item in subgroupsToProcess)
            {
                var subgroup = (QueryableCollectionViewGroup)item;
                TreeMapData data = this.AddSubgroup(subgroup);
                children.Add(data);
            }

            return children;
        }

        private TreeMapData AddSubgroup(QueryableCollectionViewGroup subgroup)
        {
            // Children sit one level deeper; the root constructor starts at depth -1, so top-level
            // groups get depth 0.
            GroupData subgroupData = this.GetChild(subgroup, this.ValuePath, this.Depth + 1);
            subgroupData.ConfigureItem(this.LabelPath, this.LabelFormat, this.ToolTipPath, this.ToolTipFormat, this.ToolTipTemplate);

            this.Subgroups.Add(subgroupData);
            return subgroupData;
        }

        private TreeMapData CreateItem(object item)
        {
            GroupData data = this.GetChild(item, this.ValuePath, this.Depth + 1);
            data.ConfigureItem(this.LabelPath, this.LabelFormat, this.ToolTipPath, this.ToolTipFormat, this.ToolTipTemplate);
            return data;
        }

        /// <summary>
        /// Any property change on the aggregate result re-reads its Value; the Value setter then
        /// drops values that have not changed.
        /// </summary>
        private void SumChanged(object sender, PropertyChangedEventArgs e)
        {
            AggregateResult result = sender as AggregateResult;
            this.Value = Convert.ToDouble(result.Value);
        }

        /// <summary>
        /// Add and Remove handle only the first entry of NewItems or OldItems; Move and Replace
        /// actions are ignored.
        /// </summary>
        private void GroupItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var newItem = e.NewItems[0];
                TreeMapData data = null;

                // A new subgroup goes through AddSubgroup so it is also recorded in Subgroups; a
                // plain item becomes a leaf node.
                if (newItem is QueryableCollectionViewGroup)
                {
                    data = this.AddSubgroup(newItem as QueryableCollectionViewGroup);
                }
                else
                {
                    data = this.CreateItem(newItem);
                }

                this.GetChildrenIntern().Add(data);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var item = e.OldItems[0];
                // The child is found by reference equality on DataItem; Single throws when no
                // child, or more than one, wraps this item.
                TreeMapData data = this.GetChildrenIntern().Single(c => c.DataItem == item) as GroupData;
                if (item is QueryableCollectionViewGroup)
                {
                    // A removed subgroup's node is also cleared, detaching the handlers in its
                    // subtree, and dropped from Subgroups before it leaves Children.
                    GroupData group = this.Subgroups.Single(c => c.qcvGroup == item);
                    group.Clear();
                    this.Subgroups.Remove(group);
                }

                this.GetChildrenIntern().Remove(data);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset clears the whole node, including detaching it from its own group, so later
                // changes of that group are no longer followed.
                this.Clear();
            }
        }
    }
}
