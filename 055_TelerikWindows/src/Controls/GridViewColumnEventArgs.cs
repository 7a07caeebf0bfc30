using System;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Provides event data for events associated with <see cref="GridViewColumn" /> instances.
    /// </summary>
    public class GridViewColumnEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewColumnEventArgs" /> class.
        /// </summary>
        /// <param name="column">The column.</param>
        public GridViewColumnEventArgs(GridViewColumn column)
        {
            // A null column is accepted and stored as is.
            this.Column = column;
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        public GridViewColumn Column { get; private set; }
    }
}
