namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Provides event data for events raised after a column has been sorted.
    /// </summary>
    public class GridViewSortedEventArgs : Telerik.Windows.RadRoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the GridViewSortedEventArgs class.
        /// </summary>
        public GridViewSortedEventArgs(GridViewColumn column)
            : base()
        {
            // The column that was sorted, as given by whoever raises the event; no null check is
            // made.
            this.Column = column;
        }

        /// <summary>
        /// Gets a reference to the column that has been sorted.
        /// </summary>
        public GridViewColumn Column { get; private set; }
    }
}
