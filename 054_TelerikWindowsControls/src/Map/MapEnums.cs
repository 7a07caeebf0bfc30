namespace Telerik.Windows.Controls.Map
{
    using System;

    /// <summary>
    /// The direction an <see cref="Arrow"/> points to.
    /// </summary>
    public enum ArrowDirection
    {
        Left,
        Up,
        Right,
        Down
    }

    /// <summary>
    /// How a cluster shows its items.
    /// </summary>
    public enum ClusterState
    {
        /// <summary>The cluster shows as one item.</summary>
        Collapsed,

        /// <summary>The cluster shows its items.</summary>
        Expanded,

        /// <summary>The cluster shows its items on the outline of a polygon.</summary>
        ExpandedToPolygon
    }

    /// <summary>
    /// How a <see cref="ColorMeasureScale"/> divides the values into ranges.
    /// </summary>
    public enum ColorScaleMode
    {
        /// <summary>The ranges are computed from the values.</summary>
        Auto,

        /// <summary>A given number of equal ranges.</summary>
        Count,

        /// <summary>The ranges are given.</summary>
        Ranges,

        /// <summary>The ranges are given and take the predefined colors.</summary>
        RangesPredefinedColors,

        /// <summary>Ranges of a given step.</summary>
        Step
    }

    /// <summary>
    /// When a colorizer is (re)prepared; the values combine as flags.
    /// </summary>
    [Flags]
    public enum ColorizerUsageMode
    {
        /// <summary>The colorizer provides the ranges itself.</summary>
        ProvidesRanges = 1,

        /// <summary>The colorizer is reset when the layer's items change.</summary>
        ResetOnItemsChanged = 2,

        /// <summary>The colorizer is reset when a new item is added.</summary>
        NewItemReset = 4,

        /// <summary>Each item is colorized separately, without preparing on the whole set.</summary>
        Separately = 8
    }

    /// <summary>
    /// The shape types of the ESRI shapefile format, with their numbers in the file.
    /// </summary>
    public enum ESRIShapeType
    {
        NullShape = 0,
        Point = 1,
        Polyline = 3,
        Polygon = 5,
        Multipoint = 8,
        PointZ = 11,
        PolylineZ = 13,
        PolygonZ = 15,
        MultipointZ = 18,
        PointM = 21,
        PolylineM = 23,
        PolygonM = 25,
        MultipointM = 28
    }

    /// <summary>
    /// Tells of a map property that is about to change (the change cannot be cancelled).
    /// </summary>
    public class PropertyChangingEventArgs : EventArgs
    {
        /// <summary>Gets or sets the name of the property.</summary>
        public string PropertyName { get; set; }

        /// <summary>Gets or sets the old value.</summary>
        public object OldValue { get; set; }

        /// <summary>Gets or sets the new value.</summary>
        public object NewValue { get; set; }
    }
}
