/*
 * Identifies a grid cell by its data item and column, with equality and hashing based on those two
 * values only. The owning data control is held through a WeakReference, so a cell info does not
 * keep the control alive. IsValidForDataControl checks that owner as well. The == and != operators
 * follow Equals and treat two nulls as equal.
 */
using System;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    public class GridViewCellInfo
    {
        /// <summary>
        /// Null when the info is built without an owner. Once the control is collected, its Target
        /// is also null, so Owner returns null in both cases.
        /// </summary>
        private readonly WeakReference owner;

        public GridViewCellInfo(object item, GridViewColumn column)
        {
            this.Item = item;
            this.Column = column;
        }

        /// <summary>
        /// Uses the cell's own DataContext, or the parent row's DataContext when the cell has none.
        /// The cell must not be null.
        /// </summary>
        public GridViewCellInfo(GridViewCell cell)
            : this(cell.DataContext ?? cell.ParentRow.DataContext, cell.Column, cell.ParentDataControl)
        {
        }

        public GridViewCellInfo(object item, GridViewColumn column, GridViewDataControl owner)
            : this(item, column)
        {
            this.owner = new WeakReference(owner);
        }

        internal GridViewCellInfo()
        {
        }

        public GridViewColumn Column { get; private set; }

        public object Item { get; private set; }

        internal bool HasItemAndColumn
        {
            get
            {
                return this.Item != null && this.Column != null;
            }
        }

        internal bool IsValid
        {
            get
            {
                return this.HasItemAndColumn;
            }
        }

        private GridViewDataControl Owner
        {
            get
            {
                if (this.owner != null)
                {
                    return (GridViewDataControl)this.owner.Target;
                }

                return null;
            }
        }

        public override bool Equals(object obj)
        {
            GridViewCellInfo cellInfo = obj as GridViewCellInfo;
            return cellInfo != null && this.AreEqual(cellInfo);
        }

        public override int GetHashCode()
        {
            // A null part contributes 0, so an info with no item and no column hashes to 0.
            return (this.Item == null ? 0 : this.Item.GetHashCode()) ^ (this.Column == null ? 0 : this.Column.GetHashCode());
        }

        internal bool IsValidForDataControl(GridViewDataControl dataControl)
        {
            // Returns false for infos built without an owner and for a null dataControl, even
            // though null == null would otherwise match.
            return this.HasItemAndColumn && this.Owner == dataControl && this.Owner != null;
        }

        private bool AreEqual(GridViewCellInfo cell)
        {
            // Item is compared by reference because it is typed object. The owner plays no part in
            // equality.
            return cell.Item == this.Item && cell.Column == this.Column;
        }

        public static bool operator ==(GridViewCellInfo leftCellInfo, GridViewCellInfo rightCellInfo)
        {
            if (object.ReferenceEquals(leftCellInfo, rightCellInfo))
            {
                return true;
            }

            if ((object)leftCellInfo == null || (object)rightCellInfo == null)
            {
                return false;
            }

            return leftCellInfo.Equals(rightCellInfo);
        }

        public static bool operator !=(GridViewCellInfo leftCellInfo, GridViewCellInfo rightCellInfo)
        {
            return !(leftCellInfo == rightCellInfo);
        }
    }
}
