using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the data for the <see cref="GridViewDataControl.RowLoaded"/> event.
    /// </summary>
    public class RowLoadedEventArgs : GridViewRowItemEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the RowLoadedEventArgs class.
        /// </summary>
        /// <param name="row">the row.</param>
        /// <param name="gridViewDataControl">The grid view data control.</param>
        public RowLoadedEventArgs(GridViewRowItem row, GridViewDataControl gridViewDataControl)
            : base(row, gridViewDataControl)
        {
        }
    }
}
