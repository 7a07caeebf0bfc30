namespace Telerik.Windows.Controls.GridView
{
    using System;

    /// <summary>
    /// Provides data for the <see cref="RadGridView.RowResized"/> event.
    /// </summary>
    public class RowResizedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowResizedEventArgs"/> class.
        /// </summary>
        /// <param name="row">The row that was resized.</param>
        public RowResizedEventArgs(GridViewRow row)
        {
            // Holds the row after its resize has finished; compare RowResizingEventArgs, which can
            // be cancelled.
            this.Row = row;
        }

        /// <summary>
        /// Gets the row that was resized.
        /// </summary>
        /// <value>The row.</value>
        public GridViewRow Row { get; private set; }
    }
}
