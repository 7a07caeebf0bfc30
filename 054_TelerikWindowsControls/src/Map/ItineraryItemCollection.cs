using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of itinerary items.
    /// </summary>
    public class ItineraryItemCollection : ObservableCollection<ItineraryItem>
    {
    }
}
