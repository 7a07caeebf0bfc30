/*
 * Three itinerary hint kinds: a landmark, or the next or previous intersection.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ItineraryItemHintType
    {
        Landmark,
        NextIntersection,
        PreviousIntersection
    }
}
