namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The unit of a hot spot coordinate.
    /// </summary>
    public enum HotSpotUnit
    {
        Fraction,
        Pixels,
        InsetPixels
    }

    /// <summary>
    /// The coordinate system a hot spot is given in.
    /// </summary>
    public enum HotspotCoordinateSystem
    {
        RadMap,
        Kml
    }
}
