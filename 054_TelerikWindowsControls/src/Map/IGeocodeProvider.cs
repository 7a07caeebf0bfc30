/*
 * Contract for asynchronous forward and reverse geocoding, with a single GeocodeCompleted event
 * shared by both operations.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    public interface IGeocodeProvider
    {
        event EventHandler<GeocodeCompletedEventArgs> GeocodeCompleted;

        void GeocodeAsync(GeocodeRequest request);

        void ReverseGeocodeAsync(ReverseGeocodeRequest request);
    }
}
