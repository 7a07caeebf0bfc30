/*
 * Cancellable event data for one cell's clipboard value. A null cell throws ArgumentNullException.
 * Cell is fixed after construction, while Value stays settable so handlers can replace it.
 */
using System;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class GridViewCellClipboardEventArgs : CancelRoutedEventArgs
    {
        public GridViewCellClipboardEventArgs(GridViewCellInfo cell, object value)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }
            this.Cell = cell;
            this.Value = value;
        }
        public GridViewCellInfo Cell
        {
            get; private set;
        }
        public object Value
        {
            get; set;
        }
    }
}
