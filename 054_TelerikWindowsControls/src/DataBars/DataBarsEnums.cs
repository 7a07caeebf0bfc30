namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Where the label of a data bar stands.
    /// </summary>
    public enum LabelPosition
    {
        EndOfBarInside,
        EndOfBarOutside,
        Left,
        Right,
        Above,
        Beside
    }

    /// <summary>
    /// How a value outside the axis range is drawn.
    /// </summary>
    public enum OutOfRangeRule
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Which labels a data axis shows.
    /// </summary>
    public enum DataAxisLabelsVisibility
    {
        None,
        All,
        FirstAndLastOnly,
        OriginValueOnly,
        FirstLastAndOriginValueOnly
    }
}
