namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Defines how the <see cref="SparklineColumnSeries"/> is rendered.
    /// </summary>
    public enum ColumnLayoutMode
    {
        /// <summary>
        /// The empty space between the data points is proportional to the size of the data points. Consecutive data points are connected.
        /// </summary>
        Between,

        /// <summary>
        /// The empty space between the data points is calculated in number of pixels. Consecutive data points are not connected. Too small PlotAreaMargin could cause visualization issues.
        /// </summary>
        Normal
    }
}
