namespace Telerik.Windows.Controls.HeatMap
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the header settings.
    /// </summary>
    public abstract class HeatMapHeaderSettings : InheritanceContextPropagator
    {
        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(HeatMapHeaderSettings), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HoveredLabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredLabelStyleProperty =
            DependencyProperty.Register("HoveredLabelStyle", typeof(Style), typeof(HeatMapHeaderSettings), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="LabelHorizontalAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelHorizontalAlignmentProperty =
            DependencyProperty.Register("LabelHorizontalAlignment", typeof(HorizontalAlignment), typeof(HeatMapHeaderSettings), new PropertyMetadata(HorizontalAlignment.Stretch));

        /// <summary>
        /// Identifies the <see cref="LabelVerticalAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelVerticalAlignmentProperty =
            DependencyProperty.Register("LabelVerticalAlignment", typeof(VerticalAlignment), typeof(HeatMapHeaderSettings), new PropertyMetadata(VerticalAlignment.Stretch));

        /// <summary>
        /// Identifies the <see cref="LabelFormat" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty =
            DependencyProperty.Register("LabelFormat", typeof(string), typeof(HeatMapHeaderSettings), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="LabelClipToBounds"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelClipToBoundsProperty =
            DependencyProperty.Register("LabelClipToBounds", typeof(bool), typeof(HeatMapHeaderSettings), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="LabelInterval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelIntervalProperty =
            DependencyPropertyExtensions.Register("LabelInterval", typeof (int), typeof (HeatMapHeaderSettings), new PropertyMetadata(1, LabelIntervalPropertyChanged, CoerceLabelInterval));

        /// <summary>
        /// Raised from the property-changed callback after coercion, so handlers always see an
        /// interval of at least 1.
        /// </summary>
        internal event EventHandler LabelIntervalChanged;

        /// <summary>
        /// Gets or sets the style that is applied to the labels.
        /// </summary>
        [Description("Gets or sets the style that is applied to the labels.")]
        public Style LabelStyle
        {
            get { return (Style)base.GetValue(LabelStyleProperty); }
            set { base.SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style that is applied to the label of the row (or column) that the mouse is over.
        /// </summary>
        [Description("Gets or sets the style that is applied to the label of the row (or column) that the mouse is over.")]
        public Style HoveredLabelStyle
        {
            get { return (Style)this.GetValue(HoveredLabelStyleProperty); }
            set { this.SetValue(HoveredLabelStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that is applied to the HorizontalAlignment property of the labels.
        /// </summary>
        [Description("Gets or sets the value that is applied to the HorizontalAlignment property of the labels.")]
        public HorizontalAlignment LabelHorizontalAlignment
        {
            get { return (HorizontalAlignment)this.GetValue(LabelHorizontalAlignmentProperty); }
            set { this.SetValue(LabelHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that is applied to the VerticalAlignment property of the labels.
        /// </summary>
        [Description("Gets or sets the value that is applied to the VerticalAlignment property of the labels.")]
        public VerticalAlignment LabelVerticalAlignment
        {
            get { return (VerticalAlignment)this.GetValue(LabelVerticalAlignmentProperty); }
            set { this.SetValue(LabelVerticalAlignmentProperty, value); }
        }

        ///<summary>
        /// Gets or sets the label format string.
        ///</summary>
        [Description("Gets or sets the label format string.")]
        public string LabelFormat
        {
            get { return (string)GetValue(LabelFormatProperty); }
            set { SetValue(LabelFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clip the labels in the control. A label is clipped only if the desired size of the label is larger than the allotted space for this label.
        /// </summary>
        [Description("Gets or sets a value indicating whether to clip the labels in the control. A label is clipped only if the desired size of the label is larger than the allotted space for this label.")]
        public bool LabelClipToBounds
        {
            get { return (bool)base.GetValue(LabelClipToBoundsProperty); }
            set { base.SetValue(LabelClipToBoundsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value indicating that only one out of N header labels should be visible where N is the value of the property.
        /// </summary>
        [Description("Specifies the value indicating that only one out of N header labels should be visible where N is the value of the property.")]
        public int LabelInterval
        {
            get { return (int)GetValue(LabelIntervalProperty); }
            set { SetValue(LabelIntervalProperty, value); }
        }

        /// <summary>
        /// Only raises the change event; the settings object itself holds no label state to
        /// refresh.
        /// </summary>
        private static void LabelIntervalPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var settings = (HeatMapHeaderSettings) sender;

            // The event is internal and may have no subscribers, so a null check guards the call.
            if (settings.LabelIntervalChanged != null)
            {
                settings.LabelIntervalChanged(settings, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Values below 1 are coerced to 1, so zero or a negative interval means every label is
        /// shown. For example, setting -3 leaves LabelInterval at 1.
        /// </summary>
        private static object CoerceLabelInterval(DependencyObject d, object baseValue)
        {
            // The coerced value is what GetValue returns, while the caller's requested value is
            // kept as the base value.
            return Math.Max(1, (int)baseValue);
        }
    }
}
