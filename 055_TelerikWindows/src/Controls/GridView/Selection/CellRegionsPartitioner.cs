/*
 * Finds the runs of rows, within the index range spanned by a list of items, whose item selection
 * state equals a given value, and returns each run as a full-width CellRegion. The ends of the
 * range come from the owner's SelectedIndicesHolder when it exists and holds an index other than
 * -1, otherwise from the positions of the list's first and last items in the owner's Items. The
 * result is computed on the first call to GetAffectedSelectionRegions and reused on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView.Selection
{
    internal class CellRegionsPartitioner
    {
        private readonly IList<object> items;
        private readonly bool isSelected;
        /// <summary>
        /// Null until first requested; later item or selection changes do not refresh it.
        /// </summary>
        private List<CellRegion> affectedRegions;
        
        public CellRegionsPartitioner(GridViewDataControl owner, IList<object> items, bool isSelected)
        {
            this.Owner = owner;
            this.items = items;
            this.isSelected = isSelected;
        }

        public GridViewDataControl Owner { get; private set; }

        public List<CellRegion> GetAffectedSelectionRegions()
        {
            if (this.affectedRegions == null)
            {
                this.CalculateAffectedRegions();
            }
            return this.affectedRegions;
        }

        /// <summary>
        /// The two ends are swapped when needed, so First is never greater than Second.
        /// </summary>
        private Pair<int, int> GetFirstAndLastIndices(IList<object> list)
        {
            int index1;
            int index2;
            if (this.Owner.SelectedIndicesHolder != null)
            {
                index1 = this.GetFirstIndex(list);
                index2 = this.GetLastIndex(list);
            }
            else
            {
                index1 = this.GetFirstSelectedIndexFromList(list);
                index2 = this.GetLastSelectedIndexFromList(list);
            }
            if (index1 <= index2)
            {
                return new Pair<int, int>(index1, index2);
            }
            return new Pair<int, int>(index2, index1);
        }

        private int GetFirstIndex(IList<object> list)
        {
            if (this.Owner.SelectedIndicesHolder.FirstSelectedIndex == -1)
            {
                return GetFirstSelectedIndexFromList(list);
            }
            return this.Owner.SelectedIndicesHolder.FirstSelectedIndex;
        }

        private int GetFirstSelectedIndexFromList(IList<object> list)
        {
            object firstOrDefault = list.FirstOrDefault();
            int index = this.Owner.Items.IndexOf(firstOrDefault);
            return index;
        }

        private int GetLastIndex(IList<object> list)
        {
            if (this.Owner.SelectedIndicesHolder.LastSelectedIndex == -1)
            {
                return GetLastSelectedIndexFromList(list);
            }
            return this.Owner.SelectedIndicesHolder.LastSelectedIndex;
        }

        private int GetLastSelectedIndexFromList(IList<object> list)
        {
            object lastOrDefault = list.LastOrDefault();
            int index = this.Owner.Items.IndexOf(lastOrDefault);
            return index;
        }

        /// <summary>
        /// An end of -1 leaves the list empty, which still marks it as computed for later calls.
        /// </summary>
        private void CalculateAffectedRegions()
        {
            var columnCount = this.Owner.Columns.Count;
            var firstAndLastSelectedIndices = GetFirstAndLastIndices(items);
            this.affectedRegions = new List<CellRegion>();

            if (firstAndLastSelectedIndices.First == -1 || firstAndLastSelectedIndices.Second == -1)
            {
                return;
            }

            CalculateAffectedRegions(firstAndLastSelectedIndices, columnCount);
        }

        /// <summary>
        /// Grows a zero-height region one row at a time while the row's item state equals
        /// isSelected; a mismatching row closes the current region and starts a new one on the next
        /// row. With 3 columns, rows 2..6 and row 4 mismatched, the result is (0,2,3,2) and
        /// (0,5,3,2). Indices outside Items are skipped without closing the region.
        /// </summary>
        private void CalculateAffectedRegions(Pair<int, int> firstAndLastSelectedIndices, int columnCount)
        {
            CellRegion region = new CellRegion(0, firstAndLastSelectedIndices.First, columnCount, 0);

            for (int i = firstAndLastSelectedIndices.First; i <= firstAndLastSelectedIndices.Second; i++)
            {
                if (i >= 0 && i < this.Owner.Items.Count)
                {
                    object item = this.Owner.Items[i];
                    if (this.Owner.ItemSelection.GetIsItemSelected(item) == this.isSelected)
                    {
                        region.UpdateBounds(region.Left, region.Top, region.Width, region.Height + 1);
                    }
                    else
                    {
                        AddToAffectedRegionsIsNotEmpty(region);
                        region = new CellRegion(0, i + 1, columnCount, 0);
                    }
                }
            }

            AddToAffectedRegionsIsNotEmpty(region);
        }

        /// <summary>
        /// Drops the zero-height regions left behind by consecutive mismatching rows.
        /// </summary>
        private void AddToAffectedRegionsIsNotEmpty(CellRegion region)
        {
            if (region.Size > 0)
            {
                this.affectedRegions.Add(region);
            }
        }
    }
}
