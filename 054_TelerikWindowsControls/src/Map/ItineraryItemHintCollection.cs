using System.Collections.ObjectModel;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of itinerary item hints.
    /// </summary>
    public class ItineraryItemHintCollection : ObservableCollection<ItineraryItemHint>
    {
    }
}
