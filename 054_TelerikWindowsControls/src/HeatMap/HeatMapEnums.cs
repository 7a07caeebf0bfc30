namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// How the cells of a heat map are selected.
    /// </summary>
    public enum HeatMapSelectionMode
    {
        None,
        SingleDataItem
    }

    /// <summary>
    /// Where the row labels of a heat map stand.
    /// </summary>
    public enum HeatMapRowLabelsPanelPosition
    {
        Left,
        Right
    }

    /// <summary>
    /// Where the column labels of a heat map stand.
    /// </summary>
    public enum HeatMapColumnLabelsPanelPosition
    {
        Top,
        Bottom
    }
}
