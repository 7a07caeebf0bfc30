namespace Telerik.Windows.Controls.HeatMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the properties that define the appearance of the column headers.
    /// </summary>
    public sealed class HeatMapColumnHeaderSettings : HeatMapHeaderSettings
    {
        /// <summary>
        /// Identifies the <see cref="LabelsPanelPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelsPanelPositionProperty =
            DependencyProperty.Register("LabelsPanelPosition", typeof(HeatMapColumnLabelsPanelPosition), typeof(HeatMapColumnHeaderSettings), new PropertyMetadata(HeatMapColumnLabelsPanelPosition.Top));

        /// <summary>
        /// Identifies the <see cref="LabelRotationAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelRotationAngleProperty =
            DependencyProperty.Register("LabelRotationAngle", typeof(double), typeof(HeatMapHeaderSettings), new PropertyMetadata(0d));

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapColumnHeaderSettings"/> class.
        /// </summary>
        public HeatMapColumnHeaderSettings()
        {
            // Each instance creates its own default style rather than sharing a static one, so one
            // chart adding setters never affects another.
            this.LabelStyle = new Style() { TargetType = typeof(TextBlock) };
            // Column labels are centred horizontally under their cells by default; the panel's
            // arrange reads this through the label's HorizontalAlignment.
            this.LabelStyle.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center));
        }

        /// <summary>
        /// Gets or sets the position of the labels panel.
        /// </summary>
        [Description("Gets or sets the position of the labels panel.")]
        public HeatMapColumnLabelsPanelPosition LabelsPanelPosition
        {
            get { return (HeatMapColumnLabelsPanelPosition)this.GetValue(LabelsPanelPositionProperty); }
            set { this.SetValue(LabelsPanelPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the rotation angle applied to the label.
        /// </summary>
        [Description("Gets or sets the rotation angle applied to the label.")]
        public double LabelRotationAngle
        {
            get { return (double)this.GetValue(LabelRotationAngleProperty); }
            set { this.SetValue(LabelRotationAngleProperty, value); }
        }
    }
}
