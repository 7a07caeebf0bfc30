/*
 * Contract for objects that expose a LocationChanged event carrying LocationChangedEventArgs.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    public interface INotifyLocationChanged
    {
        event EventHandler<LocationChangedEventArgs> LocationChanged;
    }
}
