namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Lists the supported orientation types for the <see cref="SliceDiceTreeMapAlgorithm"/>.
    /// </summary>
    public enum SliceDiceOrientation
    {
        /// <summary>
        /// Items are sliced horizontally; Smart picks this when the panel's aspect ratio is above
        /// 1.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Items are sliced vertically and diced horizontally.
        /// </summary>
        Vertical,

        /// <summary>
        /// The slicing orientation depends on the aspect ratio of the associated <see cref="TreeMapItemsPanel"/>. If the aspect ratio is 
        /// above 1, then the slicing orientation is Horizontal. Otherwise, it is Vertical.
        /// </summary>
        Smart
    }
}
