namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Represents an element containing chart items for the <see cref="RadSparkline"/> indicator chart.
    /// </summary>
    public class IndicatorsContainer : IndicatorsContainerBase<IndicatorItem, ScatterPanel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IndicatorsContainer"/> class.
        /// </summary>
        public IndicatorsContainer()
            : base()
        {
        }

        /// <summary>
        /// The scatter panel that hosts the indicators; RadLinearSparklineBase reads it to pass on
        /// zoom and offset.
        /// </summary>
        internal ScatterPanel IndicatorsPanel
        {
            get
            {
                return this.HostPanel;
            }
        }
    }
}
