namespace Telerik.Windows.Controls.HeatMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the properties that define the appearance of the row headers.
    /// </summary>
    public sealed class HeatMapRowHeaderSettings : HeatMapHeaderSettings
    {
        /// <summary>
        /// Identifies the <see cref="LabelsPanelPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelsPanelPositionProperty =
            DependencyProperty.Register("LabelsPanelPosition", typeof(HeatMapRowLabelsPanelPosition), typeof(HeatMapRowHeaderSettings), new PropertyMetadata(HeatMapRowLabelsPanelPosition.Left));

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapRowHeaderSettings"/> class.
        /// </summary>
        public HeatMapRowHeaderSettings()
        {
            // Each instance gets its own style, so changes to one chart's row labels stay local.
            this.LabelStyle = new Style() { TargetType = typeof(TextBlock) };
            // Row labels are centred vertically beside their cells by default, matching the Center
            // branch of the row panel's arrange.
            this.LabelStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
        }

        /// <summary>
        /// Gets or sets the labels panel position.
        /// </summary>
        [Description("Gets or sets the labels panel position.")]
        public HeatMapRowLabelsPanelPosition LabelsPanelPosition
        {
            get { return (HeatMapRowLabelsPanelPosition)this.GetValue(LabelsPanelPositionProperty); }
            set { this.SetValue(LabelsPanelPositionProperty, value); }
        }
    }
}
