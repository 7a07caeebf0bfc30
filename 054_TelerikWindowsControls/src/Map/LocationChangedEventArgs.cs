namespace Telerik.Windows.Controls.Map
{
    using System;

    /// <summary>
    /// Contains information about the LocationChanged event.
    /// </summary>
    public class LocationChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates new instance of the <see cref="T:LocationChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldValue">The old location.</param>
        /// <param name="newValue">The new location.</param>
        public LocationChangedEventArgs(Location oldValue, Location newValue)
        {
            // Both values are stored as given. The setters are private, so neither can change
            // after construction.
            OldValue = oldValue;
            NewValue = newValue;
        }
        /// <summary>
        /// Gets the new location.
        /// </summary>
        /// <value>The new location.</value>
        public Location NewValue { get; private set; }

        /// <summary>
        /// Gets the old location.
        /// </summary>
        /// <value>The old location.</value>
        public Location OldValue { get; private set; }
    }
}
