/*
 * Five imagery sets; values count from zero, so Aerial is the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ImagerySet
    {
        Aerial,
        AerialWithLabels,
        Birdseye,
        BirdseyeWithLabels,
        Road
    }
}
