using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of itinerary item warnings.
    /// </summary>
    public class ItineraryItemWarningCollection : ObservableCollection<ItineraryItemWarning>
    {
    }
}
