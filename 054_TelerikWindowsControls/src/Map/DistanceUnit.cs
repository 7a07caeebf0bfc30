/*
 * Two distance units; Kilometer comes first, so it is 0 and the default value.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum DistanceUnit
    {
        Kilometer,
        Mile
    }
}
