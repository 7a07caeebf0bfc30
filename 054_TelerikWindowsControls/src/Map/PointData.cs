namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the extended data of a point on the map.
    /// </summary>
    public class PointData : ExtendedDataProvider
    {
        /// <summary>
        /// A point has no geometry to lay out, so arranging does nothing.
        /// </summary>
        protected override void Arrange()
        {
        }
    }
}
