namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// KmlPlacemarkProperties are metadata for a map item.
    /// </summary>
    public class KmlPlacemarkProperties
    {
        /// <summary>
        /// Balloon style of this place mark.
        /// </summary>
        public BalloonStyle BalloonStyle { get; set; }

        /// <summary>
        /// Description of this place mark.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Icon scale of this place mark.
        /// </summary>
        public double IconScale { get; set; }

        /// <summary>
        /// Icon Url for this place mark.
        /// </summary>
        public string IconUrl { get; set; }

        /// <summary>
        /// Hot spot of the place mark - the point that correspons to the point's geocoordinate.
        /// </summary>
        public HotSpot HotSpot { get; set; }

        /// <summary>
        /// The name of this place mark.
        /// </summary>
        public string Name { get; set; }
    }
}
