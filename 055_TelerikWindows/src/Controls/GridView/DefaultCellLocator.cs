/*
 * Locates the GridViewCell shown for a cell info of one data control. It finds the row container
 * of the info's item, then the cell at the column's display index in that row's cells panel.
 */
using System;
using Telerik.Windows.Controls.GridView.Commands;

namespace Telerik.Windows.Controls.GridView
{
	internal class DefaultCellLocator : ICellLocator
	{
		private readonly GridViewDataControl owner;

		public DefaultCellLocator(GridViewDataControl owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner", "CellLocator must have an owner");
			}

			this.owner = owner;
		}

		public GridViewCell FindCell(GridViewCellInfo info)
		{
			// Null info, or info not valid for this owner, returns null before any lookup.
			if (info == null || !info.IsValidForDataControl(this.owner))
			{
				return null;
			}

			GridViewRow row = this.owner.FindContainerForDataItem(info.Item) as GridViewRow;
            int cellColumnIndex = info.Column.DisplayIndex;
			return DefaultCellLocator.FindCellInRow(row, cellColumnIndex);
		}

        internal static GridViewCell FindCellInRow(GridViewRow row, int cellColumnIndex)
        {
            // Returns null when the container is not a GridViewRow or the index is negative. It
            // also returns null when the row has no cells presenter or its items host is not a
            // GridViewCellsPanel.
            if (row == null || cellColumnIndex < 0 || row.CellsPresenter == null)
            {
                return null;
            }

            GridViewCellsPanel panel = row.CellsPresenter.ItemsHost as GridViewCellsPanel;
            if (panel == null)
            {
                return null;
            }
            return panel.CellFromIndex(cellColumnIndex) as GridViewCell;
        }
	}
}
