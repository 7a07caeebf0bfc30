namespace Telerik.Windows.Controls.Sparklines
{
	/// <summary>
    /// Represents a data point object that provides minimal API's to construct ScatterSparkline-related data points.
	/// </summary>
	public class SparklineScatterDataPoint : ScatterDataPoint
	{
		/// <summary>
        /// Initializes a new instance of the <see cref="SparklineScatterDataPoint"/> class.
		/// </summary>
		public SparklineScatterDataPoint() : base()
		{
		}
    }
}
