/*
 * Event data for the start of a zoom, carrying the old and new integer zoom levels that the raiser
 * of the event sets.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public class StartZoomingEventArgs : RadRoutedEventArgs
    {
        public StartZoomingEventArgs()
        {
        }

        public StartZoomingEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public StartZoomingEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public int OldZoomLevel { get; set; }

        public int NewZoomLevel { get; set; }
    }
}
