namespace Telerik.Windows.Controls.GridView
{
    using System.Windows;

    /// <summary>
    /// Provides data for the cancellable events related to a group row in <see cref="T:Telerik.Windows.Controls.GridView.RadGridView"/>.
    /// </summary>
    public class GroupRowCancelEventArgs : GroupRowEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRowCancelEventArgs"/> class.
        /// </summary>
        public GroupRowCancelEventArgs(RoutedEvent routedEvent, object source, IGroupRow row)
            : base(routedEvent, source, row)
        {
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to cancel the operation that raised the event.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c> to indicate that the operation will continue and the event should not be handled.</value>
        public bool Cancel { get; set; }
    }
}
