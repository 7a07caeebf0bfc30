/*
 * Event arguments that carry a single GeocodeResponse to listeners.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    public class GeocodeCompletedEventArgs : System.EventArgs
    {
        public GeocodeResponse Response { get; set; }
    }
}
