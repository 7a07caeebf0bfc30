using System;
using System.Windows;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the event arguments of the cell/editor events.
    /// </summary>
    public class CellEventArgs : RadRoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CellEventArgs"/> class.
        /// </summary>
        ///<param name="cell">The cell instance.</param>
        public CellEventArgs(GridViewCellBase cell)
        {
            // A cell is required; the event arguments always carry one.
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            this.Cell = cell;
        }

        /// <summary>
        /// Gets the cell instance.
        /// </summary>
        public GridViewCellBase Cell
        {
            get;
            private set;
        }
    }
}
