/*
 * Flattens a tree of QueryableCollectionViewGroup objects into one linear list of rows for a
 * virtualized grid. Each non-root group yields a header row, then, only if expanded, the rows of
 * its subgroups or its items, then a footer when footers are shown; the root yields only its
 * children's rows. GetRowCount computes and memoizes these counts in a dictionary the caller
 * passes in, and GetRowAtIndex, GetRowItemsAtRange and GetRowIndexFromItem use the counts to skip
 * whole subgroups. GroupRowItem and NullItem are placeholder rows that compare by content, and
 * RealizedColumnsBlock is a plain index triple.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Decorates an item in a collection, to signify that a group row (header or footer) should be rendered.
    /// </summary>
    public class GroupRowItem
    {
        /// <summary>
        /// Computed once in the constructor; Group and RowType have private setters that only the
        /// constructor uses, so the cached hash stays in step with Equals.
        /// </summary>
        private readonly int hashCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRowItem"/> class by using the specified <see cref="QueryableCollectionViewGroup"/> and a <see cref="GroupRowType"/>.
        /// </summary>
        /// <param name="group">The <see cref="QueryableCollectionViewGroup"/> associated with this <see cref="GroupRowItem"/>.</param>
        /// <param name="rowType">The <see cref="GroupRowType"/> associated with this <see cref="GroupRowItem"/>.</param>
        internal GroupRowItem(QueryableCollectionViewGroup group, GroupRowType rowType)
        {
            if (group == null)
            {
                // Rejecting null here keeps CalculateHashCode, Equals and ToString free of null
                // checks on Group.
                throw new ArgumentNullException("group");
            }

            this.Group = group;
            this.RowType = rowType;
            this.hashCode = this.CalculateHashCode();
        }

        /// <summary>
        /// Gets the GroupRowType of this GroupRowItem.
        /// </summary>
        public GroupRowType RowType { get; private set; }

        /// <summary>
        /// Gets the QueryableCollectionViewGroup for this GroupRowItem.
        /// </summary>
        public QueryableCollectionViewGroup Group { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns>
        /// Returns true if the specified <see cref="System.Object"/> is equal to this instance; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Two headers for the same group instance are equal, while a header and a footer of
            // that group are not.
            GroupRowItem otherGroup = obj as GroupRowItem;

            return otherGroup != null
                && object.ReferenceEquals(this.Group, otherGroup.Group)
                && this.RowType == otherGroup.RowType;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            return this.hashCode;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0} {1}", this.Group.Key, this.RowType);
        }

        /// <summary>
        /// Combines the group's hash with the row type by multiplying by 397 and XOR-ing, so a
        /// header and a footer of one group usually get different hashes.
        /// </summary>
        private int CalculateHashCode()
        {
            int result = this.Group.GetHashCode();
            result = (result * 397) ^ this.RowType.GetHashCode();
            return result;
        }
    }

    /// <summary>
    /// Placeholder row identified only by its index, so two NullItem instances with the same Index
    /// are equal and hash to that index.
    /// </summary>
    internal class NullItem
    {
        private readonly int index;

        public int Index
        {
            get
            {
                return this.index;
            }
        }

        public NullItem(int index)
        {
            this.index = index;
        }

        public override bool Equals(object obj)
        {
            NullItem otherItem = obj as NullItem;
            return otherItem != null && this.Index == otherItem.Index;
        }

        public override int GetHashCode()
        {
            return this.Index;
        }

        public override string ToString()
        {
            return string.Format("NullItem {0}", this.Index);
        }
    }

    internal static class QueryableCollectionViewGroupExtensions
    {
        /// <summary>
        /// Counts the rows this group occupies in the flattened list, e.g. an expanded group with 3
        /// items and footers on gives 1 header + 3 + 1 footer = 5, a collapsed one gives 1, and a
        /// root with two such subgroups gives 10.
        /// </summary>
        public static int GetRowCount(this QueryableCollectionViewGroup group, Func<IGroup, bool> isGroupExpandedFunc, bool showGroupFooters, IDictionary<IGroup, int> rowCountCache)
        {
            int result = 0;

            // A cached count was computed under one expansion state and footer setting, so a cache
            // reused after either changes returns stale counts.
            if (rowCountCache.TryGetValue(group, out result))
            {
                return result;
            }

            bool isRoot = group is QueryableCollectionViewGroupRoot;

            //Just in case, because the root group is never expanded.
            if (!isRoot)
            {
                result++;
            }

            // The root is always treated as expanded, since otherwise it would contribute nothing.
            if ((isRoot || isGroupExpandedFunc(group)))
            {
                if (group.HasSubgroups)
                {
                    foreach (var subgroup in group.Subgroups)
                    {
                        result += GetRowCount(subgroup, isGroupExpandedFunc, showGroupFooters, rowCountCache);
                    }
                }
                else
                {
                    result += group.ItemCount;
                }

                //we need to show only one footer and only in the group below
                if (showGroupFooters && !isRoot)
                {
                    result++;
                }
            }

            // Collapsed groups are cached too, with their count of 1.
            rowCountCache[group] = result;
            return result;
        }

        /// <summary>
        /// Returns the row at rowIndex relative to this group's own first row: a new GroupRowItem
        /// for a header or footer, otherwise the data item. For a group with 3 items and footers
        /// on, rows are 0 header, 1 to 3 items, 4 footer; rowIndex 2 becomes 1 after skipping the
        /// header and returns Items[1].
        /// </summary>
        public static object GetRowAtIndex(this QueryableCollectionViewGroup group, int rowIndex, Func<IGroup, bool> isGroupExpandedFunc, bool showGroupFooters, Dictionary<IGroup, int> rowCountCache)
        {
            bool isRoot = group is QueryableCollectionViewGroupRoot;
            if (!isRoot)
            {
                if (rowIndex == 0)
                {
                    return new GroupRowItem(group, GroupRowType.GroupHeader);
                }

                // The footer check runs before the header is skipped, so it compares against the
                // group's full row count.
                if (showGroupFooters)
                {
                    int rowCount = group.GetRowCount(isGroupExpandedFunc, showGroupFooters, rowCountCache);
                    if (rowIndex == rowCount - 1)
                    {
                        return new GroupRowItem(group, GroupRowType.GroupFooter);
                    }
                }

                rowIndex--;
            }

            if (!group.HasSubgroups)
            {
                return group.Items[rowIndex];
            }
            else
            {
                // Whole subgroups are skipped by subtracting their row counts until the index
                // falls inside one, which is then searched recursively.
                foreach (var subgroup in group.Subgroups)
                {
                    int rowCount = subgroup.GetRowCount(isGroupExpandedFunc, showGroupFooters, rowCountCache);
                    if (rowIndex < rowCount)
                    {
                        return subgroup.GetRowAtIndex(rowIndex, isGroupExpandedFunc, showGroupFooters, rowCountCache);
                    }
                    else
                    {
                        rowIndex = rowIndex - rowCount;
                    }
                }
            }

            // Reached when rowIndex is past every subgroup's rows.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns up to rowItemsRemainingCount rows starting at startIndex within this group, in
        /// the same order as GetRowAtIndex; for a group with 3 items and footers on, startIndex 2
        /// and count 2 yield Items[1] and Items[2], while count 3 also adds the footer.
        /// </summary>
        public static IList<object> GetRowItemsAtRange(this QueryableCollectionViewGroup group, int startIndex, int rowItemsRemainingCount, Func<IGroup, bool> isGroupExpandedFunc, bool showGroupFooters, IDictionary<IGroup, int> rowCountCache)
        {
            bool isRoot = group is QueryableCollectionViewGroupRoot;
            IList<object> rowItems = new List<object>();

            //Just in case, because the root group is never expanded.
            if (!isRoot)
            {
                // The header is emitted only when the range starts at it; otherwise startIndex is
                // shifted so that 0 means the first row after the header.
                if (startIndex == 0)
                {
                    rowItems.Add(new GroupRowItem(group, GroupRowType.GroupHeader));
                    rowItemsRemainingCount--;
                }
                else
                {
                    startIndex--;
                }

                // A collapsed group contributes only its header, or nothing when the range started
                // after it.
                if (!isGroupExpandedFunc(group))
                {
                    return rowItems;
                }
            }

            if (group.HasSubgroups)
            {
                foreach (var subgroup in group.Subgroups)
                {
                    if (rowItemsRemainingCount <= 0)
                    {
                        break;
                    }

                    int rowCount = subgroup.GetRowCount(isGroupExpandedFunc, showGroupFooters, rowCountCache);
                    // Subgroups that end before the range starts are skipped by their row count.
                    if (startIndex >= rowCount)
                    {
                        startIndex = startIndex - rowCount;
                    }
                    else
                    {
                        var range = subgroup.GetRowItemsAtRange(startIndex, rowItemsRemainingCount, isGroupExpandedFunc, showGroupFooters, rowCountCache);
                        rowItems.AddRange(range);
                        // After the first subgroup that overlaps the range, later subgroups are
                        // read from their first row.
                        startIndex = 0;
                        rowItemsRemainingCount = rowItemsRemainingCount - range.Count;
                    }
                }
            }
            else
            {
                // Stops at whichever comes first, the requested count or the end of the items.
                for (var i = startIndex; rowItemsRemainingCount > 0 && i < group.Items.Count; rowItemsRemainingCount--, i++)
                {
                    object item = group.Items[i];
                    rowItems.Add(item);
                }
            }

            if (!isRoot)
            {
                // A footer is added when room remains, which also covers a start that points at
                // the footer itself: startIndex 4 on a 3-item group becomes 3, no items are
                // copied, and only the footer is returned.
                if (showGroupFooters && rowItemsRemainingCount > 0)
                {
                    GroupRowItem footer = new GroupRowItem(group, GroupRowType.GroupFooter);

                    rowItems.Add(footer);
                    rowItemsRemainingCount--;
                    startIndex++;
                }
            }

            return rowItems;
        }

        /// <summary>
        /// Maps a data item to its row index in the flattened list, starting from the root and
        /// walking parentsAndSelfGroups from the outermost group down to the one holding the item;
        /// called on any non-root group it returns -1.
        /// </summary>
        public static int GetRowIndexFromItem(this QueryableCollectionViewGroup group, object dataItem, IList<IGroup> parentsAndSelfGroups, Func<IGroup, bool> isGroupExpandedFunc, bool showGroupFooters, Dictionary<IGroup, int> rowCountCache)
        {
            int rowIndex = 0;
            bool isRoot = group is QueryableCollectionViewGroupRoot;

            if (isRoot)
            {
                foreach (var parent in parentsAndSelfGroups)
                {
                    // Counts the header row of the group being entered at this level.
                    rowIndex++;

                    var parentIndex = group.KeyedCollection.IndexOf(parent);
                    for (int i = 0; i < parentIndex; i++)
                    {
                        QueryableCollectionViewGroup childGroup = (QueryableCollectionViewGroup)group.KeyedCollection[i];

                        if (isGroupExpandedFunc(childGroup))
                        {
                            // Each sibling before the path adds its full row count, or one header
                            // row when collapsed; e.g. with an expanded group A of 3 items and no
                            // footers before group B, an item at index 1 in B gets 1 + 4 + 1 = 6.
                            rowIndex += childGroup.GetRowCount(isGroupExpandedFunc, showGroupFooters, rowCountCache);
                        }
                        else
                        {
                            rowIndex++;
                        }
                    }

                    // Descends so that the next group on the path is looked up among this group's
                    // children.
                    group = group.KeyedCollection[parentIndex] as QueryableCollectionViewGroup;
                }

                if (isGroupExpandedFunc(group))
                {
                    rowIndex += group.IndexOf(dataItem);
                }
                else
                {
                    // An item inside a collapsed innermost group has no row of its own, so -1 is
                    // returned.
                    rowIndex = -1;
                }
            }
            else
            {
                rowIndex = -1;
            }

            return rowIndex;
        }
    }

    internal struct RealizedColumnsBlock
    {
        public RealizedColumnsBlock(int startIndex, int endIndex, int startIndexOffset)
            : this()
        {
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
            this.StartIndexOffset = startIndexOffset;
        }

        public int StartIndex { get; private set; }

        public int EndIndex { get; private set; }

        public int StartIndexOffset { get; private set; }
    }
}
