using Telerik.Windows.Data;
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Represents a set of event data related to the SelectionChanged event
    /// </summary>
    public class SelectionChangedRoutedEventArgs : CancelRoutedEventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the SelectionChangedRoutedEventArgs class.
        /// </summary>
        public SelectionChangedRoutedEventArgs()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the SelectionChangedRoutedEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event identifier for this routed event.</param>
        /// <param name="selectedItem">The selected item.</param>
        public SelectionChangedRoutedEventArgs(RoutedEvent routedEvent, object selectedItem)
            : base(routedEvent)
        {
            // Holds the item whose selection is changing; the args are cancelable, so a handler
            // can veto the change.
            this.SelectedItem = selectedItem;
        }

        /// <summary>
        ///     Initializes a new instance of the SelectionChangedRoutedEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event identifier for this routed event.</param>
        /// <param name="source">An alternate source that will be reported when the event is raised.</param>
        /// <param name="selectedItem">The selected item.</param>
        public SelectionChangedRoutedEventArgs(RoutedEvent routedEvent, object source, object selectedItem)
            : base(routedEvent, source)
        {
            this.SelectedItem = selectedItem;
        }

        /// <summary>
        ///     Gets the selected item.
        /// </summary>
        public object SelectedItem
        {
            get;
            private set;
        }
    }
}
