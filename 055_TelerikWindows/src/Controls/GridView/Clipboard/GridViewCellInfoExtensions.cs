/*
 * Applies one pasted string to a cell. Null cells, read-only columns and bound columns whose
 * CanEdit rejects the item are left unchanged. Otherwise the data control's pasting handler may
 * cancel the value or replace it; then the column stores it and the displayed cell is refreshed.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView.Clipboard
{
    internal static class GridViewCellInfoExtensions
    {
        public static void SetPastedValue(this GridViewCellInfo cell, string value)
        {
            if (cell != null)
            {
                GridViewBoundColumnBase boundColumn = cell.Column as GridViewBoundColumnBase;
                if (boundColumn != null && !boundColumn.CanEdit(cell.Item))
                    return;

                if (!cell.Column.IsReadOnly)
                {
                    GridViewCellClipboardEventArgs args = new GridViewCellClipboardEventArgs(cell, value);
                    cell.Column.DataControl.OnPastingCellClipboardContent(args);

                    if (!args.Cancel)
                    {
                        // args.Value is stored rather than value, so a handler's replacement takes
                        // effect.
                        cell.Column.OnPastingCellClipboardContent(cell.Item, args.Value);
                        cell.Column.DataControl.UpdateGridViewCellValue(cell);
                    }
                }
            }
        }
    }
}
