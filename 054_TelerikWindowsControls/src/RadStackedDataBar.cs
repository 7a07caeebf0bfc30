namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Controls.DataBars;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a stacked databar control for visualizing data.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public sealed class RadStackedDataBar : RadDataBarBase
    {
        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadStackedDataBar), new PropertyMetadata(ItemsSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register("ValuePath", typeof(string), typeof(RadStackedDataBar), new PropertyMetadata(ValuePathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ShowToolTips"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowToolTipsProperty = DependencyProperty.Register("ShowToolTips", typeof(bool), typeof(RadStackedDataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ToolTipPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipPathProperty = DependencyProperty.Register("ToolTipPath", typeof(string), typeof(RadStackedDataBar), new PropertyMetadata(ToolTipPathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty = DependencyProperty.Register("ToolTipFormat", typeof(string), typeof(RadStackedDataBar), new PropertyMetadata(ToolTipFormatPropertyChanged));
        
        /// <summary>
        /// Identifies the <see cref="BarBrushes"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBrushesProperty = DependencyProperty.Register("BarBrushes", typeof(BrushCollection), typeof(RadStackedDataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="BarBorderBrushes"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushesProperty = DependencyProperty.Register("BarBorderBrushes", typeof(BrushCollection), typeof(RadStackedDataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="DataBarItemsPropertyKey"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey DataBarItemsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("DataBarItems", typeof(IEnumerable<DataBarDataItem>), typeof(RadStackedDataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="DataBarItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataBarItemsProperty = DataBarItemsPropertyKey.DependencyProperty;
        
        /// <summary>
        /// Identifies the <see cref="AppliedUnderflowTemplatePropertyKey"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey AppliedUnderflowTemplatePropertyKey = DependencyPropertyExtensions.RegisterReadOnly("AppliedUnderflowTemplate", typeof(DataTemplate), typeof(RadStackedDataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="AppliedUnderflowTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedUnderflowTemplateProperty = AppliedUnderflowTemplatePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="AppliedOverflowTemplatePropertyKey"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey AppliedOverflowTemplatePropertyKey = DependencyPropertyExtensions.RegisterReadOnly("AppliedOverflowTemplate", typeof(DataTemplate), typeof(RadStackedDataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="AppliedOverflowTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedOverflowTemplateProperty = AppliedOverflowTemplatePropertyKey.DependencyProperty;

        /// <summary>
        /// Holds the view over ItemsSource. It is null while ItemsSource is null.
        /// </summary>
        private DataBarItemsProjectedView projectedView;

        /// <summary>
        /// Initializes the static members of the <see cref="RadStackedDataBar"/> class.
        /// </summary>
        static RadStackedDataBar()
        {
            // Ties the default template lookup to this type so that the theme supplies its look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadStackedDataBar), new FrameworkPropertyMetadata(typeof(RadStackedDataBar)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadStackedDataBar"/> class.
        /// </summary>
        public RadStackedDataBar()
        {
        }

        /// <summary>
        /// Gets or sets the ItemsSource.
        /// </summary>
        /// <value>the <c>ItemsSource</c> collection that is used to generate the databar items.</value>
        [Description("Gets or sets the ItemsSource.")]
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(RadStackedDataBar.ItemsSourceProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the property from which values are extracted.
        /// </summary>
        /// <value>The name of the property from which values are extracted.</value>
        [Description("Gets or sets the name of the property from which values are extracted.")]
        public string ValuePath
        {
            get
            {
                return (string)this.GetValue(RadStackedDataBar.ValuePathProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.ValuePathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether tool tips should be shown.
        /// </summary>
        /// <value>A value indicating whether tool tips should be shown.</value>
        [Description("Gets or sets a value indicating whether tool tips should be shown.")]
        public bool ShowToolTips
        {
            get
            {
                return (bool)this.GetValue(RadStackedDataBar.ShowToolTipsProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.ShowToolTipsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the property from which the tool tip content is extracted.
        /// </summary>
        /// <value>The name of the property from which the tool tip content is extracted.</value>
        [Description("Gets or sets the name of the property from which the tool tip content is extracted.")]
        public string ToolTipPath
        {
            get
            {
                return (string)this.GetValue(RadStackedDataBar.ToolTipPathProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.ToolTipPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the string used for formatting tool the tip string.
        /// </summary>
        /// <value>The string used for formatting the tool tip string.</value>
        [Description("Gets or sets the string used for formatting the tool tip string.")]
        public string ToolTipFormat
        {
            get
            {
                return (string)this.GetValue(RadStackedDataBar.ToolTipFormatProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.ToolTipFormatProperty, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the collection of brushes that are used for the Fill of the DataBarShapes.
        /// </summary>
        /// <value>The collection of brushes that are used for the Fill of the DataBarShapes.</value>
        [Description("Gets or sets the collection of brushes that are used for the Fill of the DataBarShapes.")]
        public BrushCollection BarBrushes
        {
            get
            {
                return (BrushCollection)this.GetValue(RadStackedDataBar.BarBrushesProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.BarBrushesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the collection of brushes that are used for the Stroke of the DataBarShapes.
        /// </summary>
        /// <value>The collection of brushes that are used for the Stroke of the DataBarShapes.</value>
        [Description("Gets or sets the collection of brushes that are used for the Stroke of the DataBarShapes.")]
        public BrushCollection BarBorderBrushes
        {
            get
            {
                return (BrushCollection)this.GetValue(RadStackedDataBar.BarBorderBrushesProperty);
            }

            set
            {
                this.SetValue(RadStackedDataBar.BarBorderBrushesProperty, value);
            }
        }

        /// <summary>
        /// Gets the <c>IEnumerable</c> that represent the understrying collection of 
        /// DataBarItems that are used for visualization.
        /// </summary>
        /// <value>The <c>IEnumerable</c> that represent the understrying collection of 
        /// DataBarItems that are used for visualization.</value>
        public IEnumerable<DataBarDataItem> DataBarItems
        {
            get
            {
                return (IEnumerable<DataBarDataItem>)this.GetValue(RadStackedDataBar.DataBarItemsProperty);
            }
        }

        /// <summary>
        /// Gets the <c>DataTemplate</c> that is currently applied to visualize values that are lower than the displayed range.
        /// </summary>
        /// <value>The applied underflow template.</value>
        public DataTemplate AppliedUnderflowTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RadStackedDataBar.AppliedUnderflowTemplateProperty);
            }
        }

        /// <summary>
        /// Gets the <c>DataTemplate</c> that is currently applied to visualize values that are higher than the displayed range.
        /// </summary>
        /// <value>The applied overflow template.</value>
        public DataTemplate AppliedOverflowTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RadStackedDataBar.AppliedOverflowTemplateProperty);
            }
        }

        /// <inheritdoc />
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Sets the style key that the theming StyleManager uses, after base initialization.
            StyleManager.SetDefaultStyleKey(this, typeof(RadStackedDataBar));
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadStackedDataBarAutomationPeer(this);
        }

        /// <inheritdoc />
        protected override void OnMinimumPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The segment positions are normalized against Minimum and Maximum, so any change to
            // the range moves every segment.
            this.CalculateStackedBars();
        }

        /// <inheritdoc />
        protected override void OnMaximumPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            this.CalculateStackedBars();
        }

        /// <inheritdoc />
        protected override void OnOriginValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Stacking always starts both the positive run and the negative run from 0. Any other
            // origin is rejected, because the segment positions would not match it.
            if ((double)e.NewValue != 0)
            {
                throw new InvalidOperationException("Can not change OriginValue. OriginValue must always be zero.");
            }
        }

        /// <inheritdoc />
        protected override void UpdateOutOfRangeTemplates()
        {
            // Without a valid range (either bound NaN, or Minimum at or above Maximum) the
            // templates are left as they are and not recalculated.
            if (!MathHelper.IsANumber(this.Minimum) || !MathHelper.IsANumber(this.Maximum) || this.Minimum >= this.Maximum)
            {
                return;
            }

            // Positives and negatives stack separately from 0. Only the two sums can run past the
            // ends of the range, so only they are tested.
            double sumOfPositives = 0;
            double sumOfNegatives = 0;
            bool noItems = true;
            if (this.projectedView != null)
            {
                foreach (DataBarDataItem item in this.projectedView)
                {
                    double val = item.Value;
                    if (double.IsNaN(val))
                    {
                        val = 0;
                    }

                    if (val >= 0)
                    {
                        sumOfPositives += val;
                    }
                    else
                    {
                        sumOfNegatives += val;
                    }

                    // An empty or null source never shows an overflow or underflow marker, even
                    // when 0 lies outside the range.
                    noItems = false;
                }
            }

            // For example, with Minimum -5 and values -3 and -4, the negatives sum to -7, which is
            // below -5, so the underflow marker shows.
            if (sumOfNegatives < this.Minimum && !noItems)
            {
                this.SetAppliedUnderflowTemplate(this.UnderflowTemplate);
            }
            else
            {
                this.SetAppliedUnderflowTemplate(null);
            }

            if (this.Maximum < sumOfPositives && !noItems)
            {
                this.SetAppliedOverflowTemplate(this.OverflowTemplate);
            }
            else
            {
                this.SetAppliedOverflowTemplate(null);
            }
        }

        private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStackedDataBar dataBar = sender as RadStackedDataBar;
            // The cast is not checked. The callback is registered only on this type.
            dataBar.OnItemsSourceChanged(e.NewValue as IEnumerable);
        }

        private static void ValuePathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStackedDataBar dataBar = sender as RadStackedDataBar;
            if (dataBar.projectedView != null)
            {
                // Without a view there is nothing to update. UpdateProjectedView applies the path
                // once a view exists.
                dataBar.projectedView.ValuePath = dataBar.ValuePath;
            }
        }

        private static void ToolTipPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStackedDataBar dataBar = sender as RadStackedDataBar;
            if (dataBar.projectedView != null)
            {
                dataBar.projectedView.ToolTipPath = dataBar.ToolTipPath;
            }
        }

        private static void ToolTipFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStackedDataBar dataBar = sender as RadStackedDataBar;
            if (dataBar.projectedView != null)
            {
                dataBar.projectedView.ToolTipFormat = dataBar.ToolTipFormat;
            }
        }

        private void OnItemsSourceChanged(IEnumerable newValue)
        {
            if (this.projectedView != null)
            {
                // The old view is released and unhooked, so that its changes no longer reach this
                // bar.
                this.projectedView.Dispose();
                this.projectedView.ItemChanged -= this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged -= this.ProjectedViewCollectionChanged;
            }

            if (newValue == null)
            {
                this.projectedView = null;
            }
            else
            {
                this.projectedView = new DataBarItemsProjectedView(newValue);
                this.projectedView.ItemChanged += this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged += this.ProjectedViewCollectionChanged;
            }

            // Order matters. Set the paths, position the segments, publish the items, then choose
            // the out-of-range markers from the same values.
            this.UpdateProjectedView();
            this.CalculateStackedBars();
            this.SetDataBarItems(this.projectedView);
            // Runs even when the source is null, so that the markers from the old source are
            // cleared.
            this.UpdateOutOfRangeTemplates();
        }

        private void ProjectedViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing items changes both the positions and the sums, so both are
            // recalculated.
            this.CalculateStackedBars();
            this.UpdateOutOfRangeTemplates();
        }

        private void ProjectedViewItemChanged(object sender, ItemChangedEventArgs e)
        {
            // Only a change to Value affects the geometry or the markers.
            if (e.PropertyName == "Value")
            {
                this.CalculateStackedBars();
                this.UpdateOutOfRangeTemplates();
            }
        }

        private void UpdateProjectedView()
        {
            if (this.projectedView != null)
            {
                this.projectedView.ValuePath = ValuePath;
                this.projectedView.ToolTipPath = this.ToolTipPath;
                this.projectedView.ToolTipFormat = this.ToolTipFormat;
            }
        }

        private void SetDataBarItems(IEnumerable<DataBarDataItem> value)
        {
            this.SetValue(RadStackedDataBar.DataBarItemsPropertyKey, value);
        }

        /// <summary>
        /// Positive values stack rightward from 0 and negative values stack leftward from 0, each
        /// normalized against Minimum..Maximum.
        /// </summary>
        private void CalculateStackedBars()
        {
            if (this.projectedView == null)
            {
                return;
            }

            // With an unusable range every segment collapses to zero width, so stale positions
            // from an earlier range are not left showing.
            if (!MathHelper.IsANumber(this.Minimum) || !MathHelper.IsANumber(this.Maximum) || this.Minimum >= this.Maximum)
            {
                foreach (DataBarDataItem item in this.projectedView)
                {
                    item.LeftPercent = 0;
                    item.RightPercent = 0;
                }

                return;
            }

            double currentValue = 0;
            double currentValueNeg = 0;
            foreach (DataBarDataItem item in this.projectedView)
            {
                double value = item.Value;
                if (double.IsNaN(value))
                {
                    value = 0;
                }

                if (value >= 0)
                {
                    // For example, with range -10..10, values 4 and 6 give edges 0.5–0.7 and
                    // 0.7–1.0.
                    item.LeftPercent = this.NormalizeAndCoerceValue(currentValue);
                    currentValue += value;
                    item.RightPercent = this.NormalizeAndCoerceValue(currentValue);
                }
                else
                {
                    // For negative values the right edge is the running sum before the item and
                    // the left edge is the sum after it, so the left edge is the lower one. For
                    // example, -4 with range -10..10 gives 0.3–0.5.
                    item.RightPercent = this.NormalizeAndCoerceValue(currentValueNeg);
                    currentValueNeg += value;
                    item.LeftPercent = this.NormalizeAndCoerceValue(currentValueNeg);
                }
            }
        }

        private void SetAppliedUnderflowTemplate(DataTemplate value)
        {
            this.SetValue(RadStackedDataBar.AppliedUnderflowTemplatePropertyKey, value);
        }

        private void SetAppliedOverflowTemplate(DataTemplate value)
        {
            this.SetValue(RadStackedDataBar.AppliedOverflowTemplatePropertyKey, value);
        }
    }
}
