// Stand-in for the data core's groups (Telerik.Windows.Data): the group tree that a collection view builds
// from its group descriptors, with per-group aggregates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.Windows.Data
{
    /// <summary>A group of items with the same key.</summary>
    public interface IGroup
    {
        object Key { get; }

        /// <summary>Gets the items, or the subgroups when the group has subgroups.</summary>
        ReadOnlyCollection<object> Items { get; }

        bool HasSubgroups { get; }

        int ItemCount { get; }

        ReadOnlyCollection<IGroup> Subgroups { get; }

        IGroup ParentGroup { get; }
    }

    /// <summary>How a group's key is computed at one level of grouping.</summary>
    public class GroupInfo
    {
        public GroupInfo(Func<object, object> groupKeyFunction)
        {
            this.GroupKeyFunction = groupKeyFunction;
        }

        public Func<object, object> GroupKeyFunction { get; private set; }
    }

    /// <summary>A group of a collection view.</summary>
    public class QueryableCollectionViewGroup : IGroup
    {
        private readonly List<object> items = new List<object>();
        private readonly List<QueryableCollectionViewGroup> subgroups = new List<QueryableCollectionViewGroup>();
        private AggregateResultCollection aggregateResults;

        public QueryableCollectionViewGroup(object key, QueryableCollectionViewGroup parent)
        {
            this.Key = key;
            this.Parent = parent;
            this.Level = parent == null ? -1 : parent.Level + 1;
        }

        public object Key { get; private set; }

        public QueryableCollectionViewGroup Parent { get; private set; }

        IGroup IGroup.ParentGroup
        {
            get { return this.Parent is QueryableCollectionViewGroupRoot ? null : this.Parent; }
        }

        /// <summary>Gets the depth of the group (0 for the top groups).</summary>
        public int Level { get; private set; }

        /// <summary>The items, or the subgroups when the group has subgroups; a view rebuilds its groups on refresh, so a group's items don't change.</summary>
        public ReadOnlyObservableCollection<object> Items
        {
            get { return new ReadOnlyObservableCollection<object>(new ObservableCollection<object>(this.HasSubgroups ? this.subgroups.Cast<object>() : this.items)); }
        }

        public bool HasSubgroups
        {
            get { return this.subgroups.Count > 0; }
        }

        /// <summary>Gets the number of items, or of subgroups when the group has subgroups.</summary>
        public int ItemCount
        {
            get { return this.HasSubgroups ? this.subgroups.Count : this.items.Count; }
        }

        public ReadOnlyCollection<QueryableCollectionViewGroup> Subgroups
        {
            get { return this.subgroups.AsReadOnly(); }
        }

        ReadOnlyCollection<object> IGroup.Items
        {
            get { return this.Items; }
        }

        ReadOnlyCollection<IGroup> IGroup.Subgroups
        {
            get { return this.subgroups.Cast<IGroup>().ToList().AsReadOnly(); }
        }

        /// <summary>Gets the subgroups by position.</summary>
        public IList<IGroup> KeyedCollection
        {
            get { return this.subgroups.Cast<IGroup>().ToList(); }
        }

        /// <summary>Gets the results of the aggregate functions over the group's leaf items.</summary>
        public AggregateResultCollection AggregateResults
        {
            get
            {
                if (this.aggregateResults == null)
                {
                    this.aggregateResults = AggregateResultCollection.Calculate(this.AggregateFunctions ?? Enumerable.Empty<AggregateFunction>(), this.Leaves());
                }

                return this.aggregateResults;
            }
        }

        internal IEnumerable<AggregateFunction> AggregateFunctions { get; set; }

        internal List<object> ItemList
        {
            get { return this.items; }
        }

        internal List<QueryableCollectionViewGroup> SubgroupList
        {
            get { return this.subgroups; }
        }

        public int IndexOf(object item)
        {
            return this.HasSubgroups ? this.subgroups.IndexOf(item as QueryableCollectionViewGroup) : this.items.IndexOf(item);
        }

        /// <summary>The innermost group that holds the item.</summary>
        public QueryableCollectionViewGroup FindLastLevelGroupByItem(object item)
        {
            if (!this.HasSubgroups)
            {
                return this.items.Contains(item) ? this : null;
            }

            foreach (var subgroup in this.subgroups)
            {
                var found = subgroup.FindLastLevelGroupByItem(item);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        public override string ToString()
        {
            return this.Key == null ? string.Empty : this.Key.ToString();
        }
    }

    /// <summary>The invisible root of a view's groups.</summary>
    public class QueryableCollectionViewGroupRoot : QueryableCollectionViewGroup
    {
        public QueryableCollectionViewGroupRoot(IEnumerable<GroupInfo> groupInfos) : base(null, null)
        {
            this.GroupInfos = groupInfos.ToList().AsReadOnly();
        }

        /// <summary>Gets the key function of each grouping level, outermost first.</summary>
        public ReadOnlyCollection<GroupInfo> GroupInfos { get; private set; }
    }

    /// <summary>Walks group trees.</summary>
    public static class GroupExtensions
    {
        /// <summary>The leaf items of a group, in order.</summary>
        public static IEnumerable<object> Leaves(this IGroup group)
        {
            if (!group.HasSubgroups)
            {
                return group.Items.Cast<object>();
            }

            return group.Subgroups.SelectMany(g => g.Leaves());
        }

        /// <summary>The leaf items of several groups, in order.</summary>
        public static IEnumerable Leaves(this IEnumerable<IGroup> groups)
        {
            return groups.SelectMany(g => g.Leaves());
        }

        /// <summary>The group and its parents, innermost first.</summary>
        public static IEnumerable<IGroup> ParentsAndSelf(this IGroup group)
        {
            for (var current = group; current != null; current = current.ParentGroup)
            {
                yield return current;
            }
        }

        /// <summary>The innermost group that holds the item.</summary>
        public static IGroup FindGroupByItem(this IEnumerable<IGroup> groups, object item)
        {
            foreach (var group in groups)
            {
                if (group.HasSubgroups)
                {
                    var found = group.Subgroups.FindGroupByItem(item);
                    if (found != null)
                    {
                        return found;
                    }
                }
                else if (group.Items.Contains(item))
                {
                    return group;
                }
            }

            return null;
        }
    }

    /// <summary>What happened to a group.</summary>
    public enum NotifyGroupCollectionChangedAction
    {
        ItemExpanded,
        ItemCollapsed,
    }

    /// <summary>A group was expanded or collapsed.</summary>
    public class NotifyGroupCollectionChangedEventArgs : EventArgs
    {
        public NotifyGroupCollectionChangedEventArgs(NotifyGroupCollectionChangedAction action, IGroup affectedGroup)
        {
            this.Action = action;
            this.AffectedGroup = affectedGroup;
        }

        public NotifyGroupCollectionChangedAction Action { get; private set; }

        public IGroup AffectedGroup { get; private set; }
    }
}
