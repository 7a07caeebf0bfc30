/*
 * Helpers for grid cells. They filter a cell list down to cells that have a data column,
 * optionally only those bound to a given property. They check that a cell is attached to both a
 * column and a row. They build a GridViewCellInfo, falling back to the shared invalid instance
 * when the cell is null.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.GridView.Columns;

namespace Telerik.Windows.Controls.GridView
{
    internal static class GridViewCellExtensions
    {
        /// <summary>
        /// This is a deferred LINQ query. Filtering happens only when the result is enumerated, so
        /// changes made to the list before then are included.
        /// </summary>
        public static IEnumerable<GridViewCellBase> GetAllBoundToProperty(this IList<GridViewCellBase> cells,
            string propertyName)
        {
            return cells.GetAllBound().Where(c => c.DataColumn.IsBoundToProperty(propertyName));
        }

        public static IEnumerable<GridViewCellBase> GetAllBound(this IList<GridViewCellBase> cells)
        {
            return cells.Where(cell => cell.DataColumn != null);
        }

        public static bool IsValid(this GridViewCellBase cell)
        {
            if (cell == null)
            {
                return false;
            }

            return cell.Column != null && cell.ParentRow != null;
        }

        public static GridViewCellInfo GetCellInfo(this GridViewCell cell)
        {
            if (cell == null)
            {
                return InvalidGridViewCellInfo.Instance;
            }

            return new GridViewCellInfo(cell);
        }

        public static GridViewCellInfo GetCellInfo(this GridViewCell cell, object item)
        {
            if (cell == null)
            {
                return InvalidGridViewCellInfo.Instance;
            }

            return new GridViewCellInfo(item, cell.Column, cell.ParentDataControl);
        }
    }
}
