using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents an item in the tree structure provided to the TreeMap
    /// when its visualization is pivotized.
    /// </summary>
    public sealed class PivotMapGroupData : GroupData
    {   
        /// <summary>
        /// Initializes a new instance of the <see cref="PivotMapGroupData"/> class.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        public PivotMapGroupData(object dataItem, string valuePath, int depth)
            : base(dataItem, valuePath, depth)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PivotMapGroupData"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        public PivotMapGroupData(QueryableCollectionViewGroup group, string valuePath, int depth)
            : base(group, valuePath, depth)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PivotMapGroupData"/> class.
        /// A constructor that initializes the first group level.
        /// </summary>
        /// <param name="rootGroup">The root group.</param>
        /// <param name="valuePath">The value path.</param>
        public PivotMapGroupData(QueryableCollectionViewGroupRoot rootGroup, string valuePath)
            : base(rootGroup, valuePath)
        {
        }

        /// <summary>
        /// Gets the child.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>The child.</returns>
        internal override GroupData GetChild(object group, string valuePath, int depth)
        {
            // Overrides both GetChild methods so that every descendant created during grouping is
            // a PivotMapGroupData.
            return new PivotMapGroupData(group, valuePath, depth);
        }

        /// <summary>
        /// Gets the child.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="valuePath">The value path.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>The child.</returns>
        internal override GroupData GetChild(QueryableCollectionViewGroup group, string valuePath, int depth)
        {
            // Same as the object overload: group children also keep the pivot type down the tree.
            return new PivotMapGroupData(group, valuePath, depth);
        }
    }
}
