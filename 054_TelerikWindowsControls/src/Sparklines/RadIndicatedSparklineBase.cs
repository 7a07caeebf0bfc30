using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Base for sparklines that mark first, last, high, low and negative points. Every indicator
    /// brush, style and visibility property shares one change callback, so changing any of them
    /// reapplies all markings rather than just the one that changed.
    /// </summary>
    public abstract class RadIndicatedSparklineBase : RadSparklineBase
    {
        /// <summary>
        /// Identifies the FirstPointBrush property.
        /// </summary>
        public static readonly DependencyProperty FirstPointBrushProperty =
            DependencyProperty.Register("FirstPointBrush", typeof(Brush), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the FirstPointStyle property.
        /// </summary>
        public static readonly DependencyProperty FirstPointStyleProperty =
            DependencyProperty.Register("FirstPointStyle", typeof(Style), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the LastPointBrush property.
        /// </summary>
        public static readonly DependencyProperty LastPointBrushProperty =
            DependencyProperty.Register("LastPointBrush", typeof(Brush), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the LastPointStyle property.
        /// </summary>
        public static readonly DependencyProperty LastPointStyleProperty =
            DependencyProperty.Register("LastPointStyle", typeof(Style), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the HighPointBrush property.
        /// </summary>
        public static readonly DependencyProperty HighPointBrushProperty =
            DependencyProperty.Register("HighPointBrush", typeof(Brush), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the HighPointStyle property.
        /// </summary>
        public static readonly DependencyProperty HighPointStyleProperty =
            DependencyProperty.Register("HighPointStyle", typeof(Style), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the LowPointBrush property.
        /// </summary>
        public static readonly DependencyProperty LowPointBrushProperty =
            DependencyProperty.Register("LowPointBrush", typeof(Brush), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the LowPointStyle property.
        /// </summary>
        public static readonly DependencyProperty LowPointStyleProperty =
            DependencyProperty.Register("LowPointStyle", typeof(Style), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the NegativePointBrush property.
        /// </summary>
        public static readonly DependencyProperty NegativePointBrushProperty =
            DependencyProperty.Register("NegativePointBrush", typeof(Brush), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the NegativePointStyle property.
        /// </summary>
        public static readonly DependencyProperty NegativePointStyleProperty =
            DependencyProperty.Register("NegativePointStyle", typeof(Style), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the ShowFirstPointIndicator property.
        /// </summary>
        public static readonly DependencyProperty ShowFirstPointIndicatorProperty =
            DependencyProperty.Register("ShowFirstPointIndicator", typeof(bool), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the ShowHighPointIndicators property.
        /// </summary>
        public static readonly DependencyProperty ShowHighPointIndicatorsProperty =
            DependencyProperty.Register("ShowHighPointIndicators", typeof(bool), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the ShowLastPointIndicator property.
        /// </summary>
        public static readonly DependencyProperty ShowLastPointIndicatorProperty =
            DependencyProperty.Register("ShowLastPointIndicator", typeof(bool), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the ShowLowPointIndicators property.
        /// </summary>
        public static readonly DependencyProperty ShowLowPointIndicatorsProperty =
            DependencyProperty.Register("ShowLowPointIndicators", typeof(bool), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the ShowNegativePointIndicators property.
        /// </summary>
        public static readonly DependencyProperty ShowNegativePointIndicatorsProperty =
            DependencyProperty.Register("ShowNegativePointIndicators", typeof(bool), typeof(RadIndicatedSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Gets or sets the first point brush
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the first point brush")]
        public Brush FirstPointBrush
        {
            get { return (Brush)this.GetValue(FirstPointBrushProperty); }
            set { this.SetValue(FirstPointBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the first point style
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the first point style")]
        public Style FirstPointStyle
        {
            get { return (Style)this.GetValue(FirstPointStyleProperty); }
            set { this.SetValue(FirstPointStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the last point brush
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the last point brush")]
        public Brush LastPointBrush
        {
            get { return (Brush)this.GetValue(LastPointBrushProperty); }
            set { this.SetValue(LastPointBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the last point style
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the last point style")]
        public Style LastPointStyle
        {
            get { return (Style)this.GetValue(LastPointStyleProperty); }
            set { this.SetValue(LastPointStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the high points brush
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the high points brush")]
        public Brush HighPointBrush
        {
            get { return (Brush)this.GetValue(HighPointBrushProperty); }
            set { this.SetValue(HighPointBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HighPointStyle
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the HighPointStyle")]
        public Style HighPointStyle
        {
            get { return (Style)this.GetValue(HighPointStyleProperty); }
            set { this.SetValue(HighPointStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the low points brush
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the low points brush")]
        public Brush LowPointBrush
        {
            get { return (Brush)this.GetValue(LowPointBrushProperty); }
            set { this.SetValue(LowPointBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the low points style
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the low points style")]
        public Style LowPointStyle
        {
            get { return (Style)this.GetValue(LowPointStyleProperty); }
            set { this.SetValue(LowPointStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the negative points brush
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the negative points brush")]
        public Brush NegativePointBrush
        {
            get { return (Brush)this.GetValue(NegativePointBrushProperty); }
            set { this.SetValue(NegativePointBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the negative points style
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the negative points style")]
        public Style NegativePointStyle
        {
            get { return (Style)this.GetValue(NegativePointStyleProperty); }
            set { this.SetValue(NegativePointStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to indicator the first point
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value indicating whether to indicator the first point")]
        public bool ShowFirstPointIndicator
        {
            get { return (bool)this.GetValue(ShowFirstPointIndicatorProperty); }
            set { this.SetValue(ShowFirstPointIndicatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show high point indicator
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value indicating whether to show high point indicator")]
        public bool ShowHighPointIndicators
        {
            get { return (bool)this.GetValue(ShowHighPointIndicatorsProperty); }
            set { this.SetValue(ShowHighPointIndicatorsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show last point indicator
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value indicating whether to show last point indicator")]
        public bool ShowLastPointIndicator
        {
            get { return (bool)this.GetValue(ShowLastPointIndicatorProperty); }
            set { this.SetValue(ShowLastPointIndicatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show low point indicator
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value indicating whether to show low point indicator")]
        public bool ShowLowPointIndicators
        {
            get { return (bool)this.GetValue(ShowLowPointIndicatorsProperty); }
            set { this.SetValue(ShowLowPointIndicatorsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show negative points indicator
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value indicating whether to show negative points indicator")]
        public bool ShowNegativePointIndicators
        {
            get { return (bool)this.GetValue(ShowNegativePointIndicatorsProperty); }
            set { this.SetValue(ShowNegativePointIndicatorsProperty, value); }
        }

        /// <summary>
        /// Looked up from the template on every access, so it is null before the template is
        /// applied or when the template has no part of that name; every caller checks for null.
        /// </summary>
        internal IIndicatorContainer IndicatorsContainer
        {
            get
            {
                // The "as" cast yields null when the template part exists but does not implement
                // IIndicatorContainer, so a mismatched template silently disables indicators
                // instead of throwing.
                return this.GetTemplateChild("PART_IndicatorsContainer") as IIndicatorContainer;
            }
        }

        /// <summary>
        /// The container only exists once the template is applied, so the virtualization flag can
        /// only be pushed to it here; a flag set earlier is picked up at this point.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Runs after the base call so the template parts are in place when the container is
            // looked up.
            this.SetContainerIsVirtualizing();
        }

        /// <summary>
        /// Shared by all indicator properties here and by ItemFill in the derived class. The sender
        /// is always a RadIndicatedSparklineBase because the properties are registered on this type
        /// or a subclass.
        /// </summary>
        protected static void OnIndicatorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadIndicatedSparklineBase chart = sender as RadIndicatedSparklineBase;
            // Data is reassigned before panels are refreshed, so the visible items are redrawn
            // with the new brushes, styles and types.
            chart.UpdateIndicators();
            chart.UpdateItemsPanels();
        }

        /// <summary>
        /// Keeps the container's virtualization in step when the flag changes after the template
        /// was applied; the template case is covered by OnApplyTemplate.
        /// </summary>
        protected override void IsVirtualizationEnabledChanged()
        {
            base.IsVirtualizationEnabledChanged();
            this.SetContainerIsVirtualizing();
        }

        /// <summary>
        /// Refreshes the indicator container as well as the base panels; skipped when the container
        /// is missing or does not virtualize.
        /// </summary>
        protected override void UpdateItemsPanels()
        {
            base.UpdateItemsPanels();

            IVirtualizingFastItemsControl indicatorsContainer = this.IndicatorsContainer as IVirtualizingFastItemsControl;
            if (indicatorsContainer != null)
            {
                indicatorsContainer.UpdateVisibleItems();
            }
        }

        /// <summary>
        /// Pushes the current marker assignments to the indicator visuals; does nothing before the
        /// template is applied.
        /// </summary>
        protected void SynchronizeIndicatorsVisuals()
        {
            if (this.IndicatorsContainer != null)
            {
                this.IndicatorsContainer.SynchronizeIndicators();
            }
        }

        /// <summary>
        /// Indicator data is rebuilt after the base has processed the new data, so markings follow
        /// the current points. Visuals are not synchronized here, only in UpdateIndicators.
        /// </summary>
        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            this.SynchronizeIndicatorsData();
        }

        /// <summary>
        /// Implementations assign each point's brush, style and type from the indicator properties.
        /// They must cope with being called before the template exists and with empty data.
        /// </summary>
        protected abstract void SynchronizeIndicatorsData();

        /// <summary>
        /// Called both from OnApplyTemplate and when the flag changes, so either order of template
        /// and flag ends with the same state.
        /// </summary>
        private void SetContainerIsVirtualizing()
        {
            IVirtualizingFastItemsControl indicatorsContainer = this.IndicatorsContainer as IVirtualizingFastItemsControl;
            if (indicatorsContainer != null)
            {
                indicatorsContainer.IsVirtualizing = this.IsVirtualizationEnabled;
            }
        }

        /// <summary>
        /// Order matters: data first so the visuals read the updated markings.
        /// </summary>
        private void UpdateIndicators()
        {
            this.SynchronizeIndicatorsData();
            this.SynchronizeIndicatorsVisuals();
        }
    }
}
