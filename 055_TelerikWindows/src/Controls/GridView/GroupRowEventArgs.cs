namespace Telerik.Windows.Controls.GridView
{
    using System.Windows;

    /// <summary>
    /// Provides data for all events related to a group row in <see cref="T:Telerik.Windows.Controls.GridView.RadGridView"/>.
    /// </summary>
    public class GroupRowEventArgs : RadRoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRowEventArgs"/> class.
        /// </summary>
        public GroupRowEventArgs(RoutedEvent routedEvent, object source, IGroupRow row)
            : base(routedEvent, source)
        {
            this.Row = row;
        }

        /// <summary>
        /// Gets the group row.
        /// </summary>
        /// <value>The row.</value>
        public IGroupRow Row { get; private set; }
    }
}
