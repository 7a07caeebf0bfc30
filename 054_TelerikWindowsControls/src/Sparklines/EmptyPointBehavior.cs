namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Describes the different behaviors when points with DependentYValue that is NaN is encountered.
    /// </summary>
    public enum EmptyPointBehavior
    {
        /// <summary>
        /// Empty point won't be visualized.
        /// </summary>
        DropPoint,

        /// <summary>
        /// Empty point will be visualized as 0.
        /// </summary>
        ShowAsZero
    }
}
