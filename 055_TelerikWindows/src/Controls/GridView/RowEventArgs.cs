using System.Windows;
namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Provides information about the RowLoaded event.
    /// </summary>
	public class RowEventArgs : Telerik.Windows.RadRoutedEventArgs
	{
        /// <summary>
        /// Wraps the routed event and its source together with the row. The row can be read but is
        /// not replaced by handlers.
        /// </summary>
        public RowEventArgs(RoutedEvent routedEvent, object source, GridViewRowItem row)
            : base(routedEvent, source)
		{
			this.Row = row;
		}

        /// <summary>
        /// Gets the row the event belongs to.
        /// </summary>
        public GridViewRowItem Row { get; private set; }
	}

    /// <summary>
    /// Provides information about the ItemPreparing event.
    /// </summary>
    public class RowCancelEventArgs : RowEventArgs
    {
        /// <summary>
        /// Same data as RowEventArgs. Handlers set Cancel to true to request that the operation be
        /// cancelled.
        /// </summary>
        public RowCancelEventArgs(RoutedEvent routedEvent, object source, GridViewRowItem row)
            : base(routedEvent, source, row)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this event should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
