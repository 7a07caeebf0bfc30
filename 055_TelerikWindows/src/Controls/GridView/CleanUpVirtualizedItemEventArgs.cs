using Telerik.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using System.Windows;

namespace Telerik.Windows.Controls.GridView {
    /// <summary>
    /// Provides data to the <see cref="GridViewVirtualizingPanel.CleanUpVirtualizedItem" /> event.
    /// </summary>
    public class CleanUpVirtualizedItemEventArgs : RadRoutedEventArgs {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanUpVirtualizedItemEventArgs" /> class.
        /// </summary>
        /// <param name="value">The data for the container.</param>
        /// <param name="element">The container.</param>
        internal CleanUpVirtualizedItemEventArgs(object value, UIElement element)
            : base(GridViewVirtualizingPanel.CleanUpVirtualizedItemEvent) {
            // Value is the item's data and UIElement its container, both fixed once the event is
            // raised.
            this.Value = value;
            this.UIElement = element;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the clean up of the container.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <value>The container.</value>
        public UIElement UIElement { get; private set; }

        /// <summary>
        /// Gets the data for the current container.
        /// </summary>
        /// <value>The data for the container.</value>
        public object Value { get; private set; }
    }
}
