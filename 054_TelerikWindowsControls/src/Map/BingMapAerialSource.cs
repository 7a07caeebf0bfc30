namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Aerial tile source without labels.
    /// </summary>
    public class BingMapAerialSource : BingTileMapSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BingMapAerialSource"/> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingMapAerialSource(string applicationId)
            : base(MapMode.Aerial, false, applicationId)
        {
        }
    }
}
