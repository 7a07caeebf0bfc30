/*
 * Updates the visual selection state of cells in the rows the owner tracks, for a given set of
 * cells. Each tracked row's GridViewCell controls are wrapped in GridViewCellInfo and matched
 * against the set; valid matching cells get SyncIsSelected with the requested state, and all other
 * cells keep theirs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView.Selection
{
    internal class RowTrackingRootSelectionStateChanger : CellSelectionStateChanger
    {
        public RowTrackingRootSelectionStateChanger(GridViewDataControl owner) : base(owner) { }

        /// <summary>
        /// A null cell set or a null tracking root does nothing.
        /// </summary>
        public override void UpdateCellSelectionState(CellInfoCollection cells, bool isSelected)
        {
            if (cells == null)
            {
                return;
            }

            var trackingRoot = this.Owner.GetRowTrackingRoot();

            UpdateCellSelectionState(trackingRoot, cells, isSelected);
        }

        private static void UpdateCellSelectionState(System.Collections.Generic.HashSet<GridViewRowItem> trackingRoot, CellInfoCollection cells, bool isSelected)
        {
            if (trackingRoot != null)
            {
                foreach (GridViewRowItem row in trackingRoot)
                {
                    UpdateCellsSelectionState(row.CellsPresenter, cells, isSelected);
                }
            }
        }

        /// <summary>
        /// Rows without a cells presenter or row item are skipped, and cells whose info is not
        /// valid are never changed.
        /// </summary>
        private static void UpdateCellsSelectionState(DataCellsPresenter cellsPresenter, CellInfoCollection cells, bool isSelected)
        {
            if (cellsPresenter != null && cellsPresenter.RadRowItem != null)
            {
                foreach (GridViewCell cell in cellsPresenter.RadRowItem.Cells.OfType<GridViewCell>())
                {
                    GridViewCellInfo info = new GridViewCellInfo(cell);
                    if (info.IsValid && cells.Contains(info))
                    {
                        cell.SyncIsSelected(isSelected);
                    }
                }
            }
        }
    }
}
