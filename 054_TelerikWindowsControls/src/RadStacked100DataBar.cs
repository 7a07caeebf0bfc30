namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Controls.DataBars;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a stacked databar control that contains a number of segments 
    /// whose values are normalized to a [0,1] range.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public sealed class RadStacked100DataBar : Control
    {
        /// <summary>
        /// Identifies the <see cref="BarHeightPercent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarHeightPercentProperty = DependencyProperty.Register("BarHeightPercent", typeof(double), typeof(RadStacked100DataBar), new PropertyMetadata(0.8));

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadStacked100DataBar), new PropertyMetadata(ItemsSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register("ValuePath", typeof(string), typeof(RadStacked100DataBar), new PropertyMetadata(ValuePathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ShowToolTips"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowToolTipsProperty = DependencyProperty.Register("ShowToolTips", typeof(bool), typeof(RadStacked100DataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ToolTipPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipPathProperty = DependencyProperty.Register("ToolTipPath", typeof(string), typeof(RadStacked100DataBar), new PropertyMetadata(ToolTipPathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty = DependencyProperty.Register("ToolTipFormat", typeof(string), typeof(RadStacked100DataBar), new PropertyMetadata(ToolTipFormatPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="BarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarStyleProperty = DependencyProperty.Register("BarStyle", typeof(Style), typeof(RadStacked100DataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="BarBrushes"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBrushesProperty = DependencyProperty.Register("BarBrushes", typeof(BrushCollection), typeof(RadStacked100DataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="BarBorderBrushes"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushesProperty = DependencyProperty.Register("BarBorderBrushes", typeof(BrushCollection), typeof(RadStacked100DataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="BarBorderThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderThicknessProperty = DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(RadStacked100DataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="DataBarItemsPropertyKey"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey DataBarItemsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("DataBarItems", typeof(IEnumerable<DataBarDataItem>), typeof(RadStacked100DataBar), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="DataBarItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataBarItemsProperty = DataBarItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Holds the view built over ItemsSource. It is null while ItemsSource is null, so every
        /// use of it checks for null first.
        /// </summary>
        private DataBarItemsProjectedView projectedView;

        /// <summary>
        /// Initializes the static members of the <see cref="RadStacked100DataBar"/> class.
        /// </summary>
        static RadStacked100DataBar()
        {
            // Ties the default template lookup to this type. Without it the control would have no
            // default look from the theme.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadStacked100DataBar), new FrameworkPropertyMetadata(typeof(RadStacked100DataBar)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadStacked100DataBar"/> class.
        /// </summary>
        public RadStacked100DataBar()
        {
        }

        /// <summary>
        /// Gets or sets the height percent (from 0 to 1) that is set to the the DataBarShapes.
        /// </summary>
        /// <value>The height percent that is set to the the DataBarShapes.</value>
        [Description("Gets or sets the height percent (from 0 to 1) that is set to the the DataBarShapes.")]
        public double BarHeightPercent
        {
            get
            {
                return (double)this.GetValue(RadStacked100DataBar.BarHeightPercentProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.BarHeightPercentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemsSource.
        /// </summary>
        /// <value>The <c>ItemsSource</c> collection that is used to generate the databar items.</value>
        [Description("Gets or sets the ItemsSource.")]
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(RadStacked100DataBar.ItemsSourceProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.ItemsSourceProperty, value);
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
                return (string)this.GetValue(RadStacked100DataBar.ValuePathProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.ValuePathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowToolTips is showing.
        /// </summary>
        /// <value>a value indicating whether tool tips should be shown.</value>
        [Description("Gets or sets the ShowToolTips.")]
        public bool ShowToolTips
        {
            get
            {
                return (bool)this.GetValue(RadStacked100DataBar.ShowToolTipsProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.ShowToolTipsProperty, value);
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
                return (string)this.GetValue(RadStacked100DataBar.ToolTipPathProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.ToolTipPathProperty, value);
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
                return (string)this.GetValue(RadStacked100DataBar.ToolTipFormatProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.ToolTipFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style that is applied to the DataBarShapes.
        /// </summary>
        /// <value>The style that is applied to the DataBarShapes.</value>
        [Description("Gets or sets the style that is applied to the DataBarShapes.")]
        public Style BarStyle
        {
            get
            {
                return (Style)this.GetValue(RadStacked100DataBar.BarStyleProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.BarStyleProperty, value);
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
                return (BrushCollection)this.GetValue(RadStacked100DataBar.BarBrushesProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.BarBrushesProperty, value);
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
                return (BrushCollection)this.GetValue(RadStacked100DataBar.BarBorderBrushesProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.BarBorderBrushesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the StrokeThickness of the DataBarShapes.
        /// </summary>
        /// <value>The StrokeThickness of the DataBarShapes.</value>
        [Description("Gets or sets the StrokeThickness of the DataBarShapes.")]
        public double BarBorderThickness
        {
            get
            {
                return (double)this.GetValue(RadStacked100DataBar.BarBorderThicknessProperty);
            }

            set
            {
                this.SetValue(RadStacked100DataBar.BarBorderThicknessProperty, value);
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
                return (IEnumerable<DataBarDataItem>)this.GetValue(RadStacked100DataBar.DataBarItemsProperty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Sets the style key that the theming StyleManager uses. It runs after base
            // initialization so that the base has already set up the element.
            StyleManager.SetDefaultStyleKey(this, typeof(RadStacked100DataBar));
        }

        /// <summary>
        /// When overridden in a derived class, returns class-specific instances of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclasses to support UI Automation infrastructure for that type.
        /// </summary>
        /// <returns>The class-specific subclass that is appropriate for the control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadStacked100DataBarAutomationPeer(this);
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of layout.
        /// Classes can override this method to define their own Measure pass behavior.
        /// </summary>
        /// <param name="constraint">The available size that parent object
        /// can give to the child object. The child object can decide
        /// as to how much of the available space it needs to use.
        /// The parent object cannot be
        /// guaranteed to provide this much space to the child object.</param>
        /// <returns>The size that this object determines it needs during
        /// layout, based on its calculations of the allocated sizes for this
        /// object's child objects.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The base result is ignored. The control always asks for the full constraint it was
            // given, so it fills the space that the layout offers it.
            base.MeasureOverride(constraint);

            // Infinite sizes are replaced with zero
            constraint.Height = double.IsInfinity(constraint.Height) ? 0 : constraint.Height;
            // An infinite size is not a valid measure result, so an unbounded direction becomes 0.
            // For example, inside a horizontal StackPanel (infinite width by 400) the control
            // reports 0 by 400.
            constraint.Width = double.IsInfinity(constraint.Width) ? 0 : constraint.Width;

            return constraint;
        }

        private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStacked100DataBar dataBar = sender as RadStacked100DataBar;
            // The cast is not checked. The callback is registered only on this type, so the sender
            // is always a RadStacked100DataBar.
            dataBar.OnItemsSourceChanged(e.NewValue as IEnumerable);
        }

        private static void ValuePathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStacked100DataBar dataBar = sender as RadStacked100DataBar;
            // Before ItemsSource is set there is no view. The path is applied later by
            // UpdateProjectedView when the view is created.
            if (dataBar.projectedView != null)
            {
                dataBar.projectedView.ValuePath = dataBar.ValuePath;
            }
        }

        private static void ToolTipPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStacked100DataBar dataBar = sender as RadStacked100DataBar;
            if (dataBar.projectedView != null)
            {
                dataBar.projectedView.ToolTipPath = dataBar.ToolTipPath;
            }
        }

        private static void ToolTipFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadStacked100DataBar dataBar = sender as RadStacked100DataBar;
            if (dataBar.projectedView != null)
            {
                dataBar.projectedView.ToolTipFormat = dataBar.ToolTipFormat;
            }
        }

        private void OnItemsSourceChanged(IEnumerable newValue)
        {
            if (this.projectedView != null)
            {
                // The old view is released and unhooked. Without this, changes in the old source
                // would keep recalculating this bar and keep it alive.
                this.projectedView.Dispose();
                this.projectedView.ItemChanged -= this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged -= this.ProjectedViewCollectionChanged;
            }

            if (newValue == null)
            {
                // Clearing the view lets the null guard in CalculateStackedBars skip the work.
                // SetDataBarItems then publishes null, which empties the displayed items.
                this.projectedView = null;
            }
            else
            {
                this.projectedView = new DataBarItemsProjectedView(newValue);
                this.projectedView.ItemChanged += this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged += this.ProjectedViewCollectionChanged;
            }

            // Order matters. The paths must be pushed into the new view before the stacks are
            // calculated, so that the item values come from the current ValuePath. The stacks are
            // calculated before the items are published, so the first render already has its
            // percentages.
            this.UpdateProjectedView();
            this.CalculateStackedBars();
            this.SetDataBarItems(this.projectedView);
        }

        private void ProjectedViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset shifts the stack positions of every segment, so the whole
            // bar is recalculated.
            this.CalculateStackedBars();
        }

        private void ProjectedViewItemChanged(object sender, ItemChangedEventArgs e)
        {
            // Only a change to Value moves the segment edges. Tool tip and other item changes need
            // no recalculation.
            if (e.PropertyName == "Value")
            {
                this.CalculateStackedBars();
            }
        }

        private void UpdateProjectedView()
        {
            if (this.projectedView != null)
            {
                // Copies all three settings, because setting them earlier found no view to receive
                // them.
                this.projectedView.ValuePath = ValuePath;
                this.projectedView.ToolTipPath = this.ToolTipPath;
                this.projectedView.ToolTipFormat = this.ToolTipFormat;
            }
        }

        private void SetDataBarItems(IEnumerable<DataBarDataItem> value)
        {
            this.SetValue(RadStacked100DataBar.DataBarItemsPropertyKey, value);
        }
        
        /// <summary>
        /// Lays the segments end to end across 0..1 in proportion to their absolute values. For
        /// example, values 2, -3 and 5 (sum 10) give the edges 0–0.2, 0.2–0.5 and 0.5–1.
        /// </summary>
        private void CalculateStackedBars()
        {
            if (this.projectedView == null)
            {
                return;
            }

            // NaN counts as 0 and negatives count by magnitude, so every segment takes up
            // non-negative width.
            double totalSum = 0;
            foreach (DataBarDataItem item in this.projectedView)
            {
                double value = item.Value;
                if (double.IsNaN(value))
                {
                    value = 0;
                }

                totalSum += Math.Abs(value);
            }

            // A sum of infinity would make every fraction 0 or NaN, so the calculation stops with
            // an exception instead of drawing a broken bar.
            if (double.IsInfinity(totalSum))
            {
                throw new OverflowException("The sum of the values can not be Infinity.");
            }

            // If all values are 0 or NaN, the divisor 1 keeps every segment at 0–0 instead of
            // dividing by zero.
            totalSum = totalSum != 0 ? totalSum : 1;

            double currentValue = 0;
            foreach (DataBarDataItem item in this.projectedView)
            {
                double value = item.Value;
                if (double.IsNaN(value))
                {
                    value = 0;
                }

                // The left edge of each item is the running sum before it. This keeps neighbouring
                // segments touching without overlap.
                item.LeftPercent = MathHelper.NormalizeAndCoerceValue(currentValue, 0, totalSum);
                currentValue += Math.Abs(value);
                // Coerced into 0..1. The last right edge comes out at 1 when totalSum is the true
                // sum.
                item.RightPercent = MathHelper.NormalizeAndCoerceValue(currentValue, 0, totalSum);
            }
        }
    }
}
