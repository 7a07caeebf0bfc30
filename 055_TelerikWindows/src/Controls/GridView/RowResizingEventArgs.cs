namespace Telerik.Windows.Controls.GridView
{
    using System.ComponentModel;

    /// <summary>
    /// Provides data for the <see cref="RadGridView.RowResizing"/> event.
    /// </summary>
    public class RowResizingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowResizingEventArgs"/> class.
        /// </summary>
        /// <param name="row">The row that is being resized.</param>
        /// <param name="height">The new row height.</param>
        public RowResizingEventArgs(GridViewRow row, double height)
        {
            // Row and the proposed height are fixed at construction. Setting Cancel, inherited
            // from CancelEventArgs, tells the grid not to apply the resize.
            this.Row = row;
            this.Height = height;
        }

        /// <summary>
        /// Gets the row being resized.
        /// </summary>
        /// <value>The row.</value>
        public GridViewRow Row { get; private set; }

        /// <summary>
        /// Gets the new row height.
        /// </summary>
        /// <value>The height.</value>
        public double Height { get; private set; }
    }
}
