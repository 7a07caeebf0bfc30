/*
 * Five OpenStreetMap layer styles; Standard is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum OpenStreetMapLayer
    {
        Standard,
        Cycle,
        Transport,
        MapQuest,
        Humanitarian
    }
}
