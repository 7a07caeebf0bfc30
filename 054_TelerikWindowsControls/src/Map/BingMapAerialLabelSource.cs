namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Aerial tile source with labels shown.
    /// </summary>
    public class BingMapAerialLabelSource : BingTileMapSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BingMapAerialLabelSource"/> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingMapAerialLabelSource(string applicationId)
            : base(MapMode.Aerial, true, applicationId)
        {
        }
    }
}
