namespace Telerik.Windows.Controls.Map
{
    /// <summary>The imagery an <see cref="ArcGisMapProvider"/> shows.</summary>
    public enum ArcGisMapMode
    {
        Aerial,
        Physical,
        ShadedRelief,
        Street,
        Terrain,
        Topographic
    }
}
