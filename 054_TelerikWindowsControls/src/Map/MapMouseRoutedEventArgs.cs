using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Relevant to map events args.
    /// </summary>
    public class MapMouseRoutedEventArgs : RadRoutedEventArgs
    {
        /// <summary>
        /// Set only in a constructor and exposed with no setter, so handlers cannot change the
        /// location.
        /// </summary>
        private Location location;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MapMouseRoutedEventArgs"/> class.
        /// </summary>
        /// <param name="mouseLocation">The mouse location.</param>
        public MapMouseRoutedEventArgs(Location mouseLocation)
            : base()
        {
            // Unlike the other constructor, no routed event is passed to the base here.
            this.location = mouseLocation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapMouseRoutedEventArgs"/> class.
        /// </summary>
        /// <param name="mouseLocation">The mouse location.</param>
        /// <param name="routedEvent">Routed event.</param>
        public MapMouseRoutedEventArgs(Location mouseLocation, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            this.location = mouseLocation;
        }

        /// <summary>
        /// Gets the Location that represent coordinates of the mouse event.
        /// </summary>
        public Location Location
        {
            get { return this.location; }
        }
    }
}
