/*
 * A panel that sizes and positions gauge indicators and nested indicator groups against the scale
 * that owns the group. On each measure pass it gives every child the group's owner scale and range
 * group and lets the scale resize it. For graphic indicators it also builds bar geometry, sizes
 * needles and prepares tooltips, and it sizes nested groups to the scale's OriginalSize. Arrange
 * then asks the scale to position each child, placing groups and bars over the whole scale area
 * and other children at their Canvas coordinates. Replacing Ranges re-tags the children and moves
 * a SizeChanged subscription to the new range group, which re-checks every indicator's range.
 */
namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Represents a collection of scale indicators.
    /// </summary>
    public class IndicatorGroup : Panel, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="Ranges"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangesProperty =
            DependencyProperty.Register("Ranges", typeof(GaugeRangeGroup), typeof(IndicatorGroup), new PropertyMetadata(null, RangesChangedHandler));
        
        /// <summary>
        /// Initializes a new instance of the <see cref="IndicatorGroup"/> class.
        /// </summary>
        public IndicatorGroup()
        {
            // Layout rounding is off so the fractional sizes and positions computed from the scale
            // are not snapped to whole pixels.
            this.UseLayoutRounding = false;
            // Stretching lets the group fill the area its parent gives it, which arrange then
            // hands to groups and bars as the full scale rectangle.
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Gets or sets the ranges.
        /// </summary>
        public GaugeRangeGroup Ranges
        {
            get
            {
                return (GaugeRangeGroup)this.GetValue(IndicatorGroup.RangesProperty);
            }

            set
            {
                this.SetValue(IndicatorGroup.RangesProperty, value);
            }
        }

		/// <summary>
		/// Invalidates the measure.
		/// </summary>
		public new void InvalidateMeasure()
		{
			// This hides the base method rather than overriding it, so the recursion into nested
			// groups runs only when the call is made through an IndicatorGroup reference, as
			// RangesChangedHandler does.
			base.InvalidateMeasure();
			foreach (UIElement child in this.Children)
			{
				IndicatorGroup group = child as IndicatorGroup;
				if (group != null)
				{
					group.InvalidateMeasure();
				}
			}
		}

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            // A theme found for the element is applied to the group itself, and then the children
            // are handled one by one.
            Theme theme = GaugeHelper.GetElementTheme(this);
            if (theme != null)
            {
                StyleManager.SetTheme(this, theme);
            }

            ScaleBase owner = ScaleObject.GetOwner(this);

            foreach (var child in this.Children)
            {
                DependencyObject dependencyObject = child as DependencyObject;
                if (dependencyObject != null)
                {
                    ScaleBase scale = ScaleObject.GetOwner(dependencyObject);
                    // A child that already has an owner scale keeps it; only children with no
                    // owner inherit the group's owner, which may itself be null.
                    if (scale == null)
                    {
                        ScaleObject.SetOwner(dependencyObject, owner);
                    }
                }

                // Themable children, including nested IndicatorGroups, reset their own themes, so
                // the reset recurses down the tree.
                IThemable themableObject = child as IThemable;
                if (themableObject != null)
                {
                    themableObject.ResetTheme();
                }
            }
        }

        /// <summary>
        /// This is the entry that IndicatorHelper.MeasureIndicator uses when an indicator asks to
        /// be re-measured; it does nothing while the indicator has no owner scale.
        /// </summary>
        internal void MeasureIndicator(GraphicIndicator indicator)
        {
            ScaleBase scale = ScaleObject.GetOwner(indicator);
            if (scale != null)
            {
                MeasureIndicator(scale, indicator); 
            }
        }
        
		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
		/// </summary>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		protected override Size ArrangeOverride(Size finalSize)
        {
            // Without an owner scale, no child is positioned or arranged here and only the base
            // arrange runs.
            ScaleBase scale = ScaleObject.GetOwner(this);
            
            if (scale != null)
            {
                foreach (UIElement child in this.Children)
                {
                    // The scale positions each child first; the branches below then choose the
                    // arrange rectangle by the child's type.
                    scale.PositionObject(child);

                    IndicatorGroup group = child as IndicatorGroup;
                    BarIndicator bar = child as BarIndicator;

                    if (group != null || bar != null)
                    {
                        // Groups and bars cover the whole scale area starting at (0,0) and sized
                        // to OriginalSize, and they are left unarranged while the scale's
                        // ParentSize is still empty.
                        if (!scale.ParentSize.IsEmpty)
                        {
                            child.Arrange(new Rect(new Point(0, 0), scale.OriginalSize));
                        }
                    }
                    else
                    {
                        // this is to handle the needles as well as the RangeMode.
                        // The Needle always have arrange 100%.
                        Point location = new Point(Canvas.GetLeft(child), Canvas.GetTop(child));
                        // Any other child is arranged at its Canvas.Left and Canvas.Top with the
                        // DesiredSize it got from the unbounded measure in MeasureOverride.
                        child.Arrange(new Rect(location, child.DesiredSize));
                    }
                }
            }

            return base.ArrangeOverride(finalSize);
        }

		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
		/// </summary>
		/// <param name="availableSize">The available size that parent can give to the child. Infinity can be specified as a value to indicate that the parent will size to whatever content is available.</param>
		/// <returns>
		/// The size that the <see cref="T:System.Windows.FrameworkElement"/> determines it needs during layout, based on its calculations of child element sizes.
		/// </returns>
		protected override Size MeasureOverride(Size availableSize)
        {
            // A group with no owner scale skips the per-child work entirely, so its children get
            // no owner, range group or measure from this method.
            ScaleBase scale = ScaleObject.GetOwner(this);
            
            if (scale == null)
            {
                return base.MeasureOverride(availableSize);
            }

            // Each child is measured with infinite space at the end of its iteration, so its
            // DesiredSize is its natural size, and arrange relies on that for needles and other
            // plain children.
            foreach (UIElement child in this.Children)
            {
                // The owner is read before it is overwritten, so childScale is null only when the
                // child had no owner before this pass; this is what makes ShowValue run for a
                // numeric indicator just once.
                ScaleBase childScale = ScaleObject.GetOwner(child);
                
                // The owner and range group are written on every pass, including a null Ranges and
                // nested groups, so the group's own values win over anything set on the child.
                ScaleObject.SetOwner(child, scale);
                ScaleObject.SetRangeGroup(child, this.Ranges);
                
                Pinpoint pinpoint = child as Pinpoint;
                if (pinpoint != null)
                {
                    // Only radial scales move a pinpoint; on a linear scale its relative position
                    // is left as it is.
                    RadialScale radialScale = scale as RadialScale;
                    if (radialScale != null)
                    {
                        // This should be applied only if the points are not specified, we don't know that here
                        ScaleObject.SetRelativeX(pinpoint, radialScale.Center.X);
                        ScaleObject.SetRelativeY(pinpoint, radialScale.Center.Y);
                    }
                }

                // update layout data
                scale.ResizeObject(child);
                
                GraphicIndicator indicator = child as GraphicIndicator;
                if (indicator != null)
                {
                    // The indicator's Data object gets the same owner scale as the indicator, so
                    // anything that reads the scale through Data sees the same scale.
                    ScaleObject.SetOwner(indicator.Data, scale);
                    this.MeasureIndicator(scale, indicator);
                    NumericIndicator numericIndicator = indicator as NumericIndicator;
                    if (numericIndicator != null && childScale == null)
                    {
                        numericIndicator.ShowValue();
                    }
                }
                else
                {
                    IndicatorGroup group = child as IndicatorGroup;
                    if (group != null)
                    {
                        // Nested groups get an explicit Width and Height equal to the scale's
                        // OriginalSize, matching the rectangle that ArrangeOverride gives them,
                        // but only once ParentSize is known.
                        Size size = scale.ParentSize;
                        
                        if (!size.IsEmpty)
                        {
                            group.Width = scale.OriginalSize.Width;
                            group.Height = scale.OriginalSize.Height;
                        }
                    }
                }

                // layout children 
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return base.MeasureOverride(availableSize);
        }
        
        /// <summary>
        /// Builds the path for either part of a bar: with isEmpty false the span runs from
        /// scale.Min to bar.Value, and with true it runs from bar.Value to scale.Max. For example,
        /// with Min 0, Max 100 and Value 30, the filled part covers 0 to 30 and the empty part 30
        /// to 100. The result is null while ParentSize is empty or when the scale is neither radial
        /// nor linear.
        /// </summary>
        private static Geometry GetBarGeometry(ScaleBase scale, BarIndicator bar, bool isEmpty)
        {
            Geometry result = null;
            
            if (!scale.ParentSize.IsEmpty)
            {
                RadialScale radialScale = scale as RadialScale;
                LinearScale linearScale = scale as LinearScale;

                double value = isEmpty ? scale.Max : bar.Value;
                double min = isEmpty ? bar.Value : scale.Min;
                // The parameters always carry the full scale range; the span to draw is passed
                // separately to GetGeometry.
                BarParameters param = new BarParameters()
                {
                    EndWidth = bar.EndWidth,
                    Location = ScaleObject.GetLocation(bar),
                    Max = scale.Max,
                    Min = scale.Min,
                    Offset = ScaleObject.GetOffset(bar),
                    StartWidth = bar.StartWidth, 
                };

                if (radialScale != null)
                {
                    RadialBarGeometry geometry = new RadialBarGeometry(radialScale, param);
                    result = geometry.GetGeometry(min, value);
                }
                else if (linearScale != null)
                {
                    LinearBarGeometry geometry = new LinearBarGeometry(linearScale, param);
                    result = geometry.GetGeometry(min, value);
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps the children and the SizeChanged subscription in step with the current Ranges
        /// value, so only the current range group can trigger Range_SizeChanged.
        /// </summary>
        private static void RangesChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            IndicatorGroup owner = source as IndicatorGroup;
            
            if (owner != null)
            {
                owner.CheckRangeForChildren();
                // The call goes through an IndicatorGroup reference, so the hiding
                // InvalidateMeasure runs and nested groups are invalidated too.
                owner.InvalidateMeasure();
            }

            GaugeRangeGroup oldRanges = eventArgs.OldValue as GaugeRangeGroup;
            if (oldRanges != null)
            {
                oldRanges.SizeChanged -= owner.Range_SizeChanged;
            }

            GaugeRangeGroup newRanges = eventArgs.NewValue as GaugeRangeGroup;
            if (newRanges != null)
            {
                newRanges.SizeChanged += owner.Range_SizeChanged;
            }
        }

        /// <summary>
        /// Nested groups are skipped here and keep their own Ranges. When Ranges is null, nothing
        /// is cleared here; a later measure pass with an owner scale writes null onto every child.
        /// </summary>
        private void CheckRangeForChildren()
        {
            if (this.Ranges != null)
            {
                foreach (UIElement child in this.Children)
                {
                    if (!(child is IndicatorGroup))
                    {
                        ScaleObject.SetRangeGroup(child, this.Ranges);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until the scale's ParentSize is known. Setting Group is what lets the
        /// indicator later ask to be re-measured through IndicatorHelper.MeasureIndicator.
        /// </summary>
        private void MeasureIndicator(ScaleBase scale, GraphicIndicator indicator)
        {
            Size size = scale.ParentSize;

            if (!size.IsEmpty)
            {
                indicator.Group = this;

                if (indicator != null)
                {
                    // we initialize the inner value so the indicator is positioned correctly in the tooltip and before any value binding is performed
                    if (double.IsNaN(indicator.Value))
                    {
                        // The coercion replaces the NaN with OffPosition, or with scale.Min when
                        // OffPosition is also NaN; for example, with both NaN and Min 0,
                        // InternalValue becomes 0.
                        indicator.SetValue(GraphicIndicator.InternalValueProperty, IndicatorHelper.CoerceInternalValueProperty(indicator, indicator.Value));
                    }
                }
                
                BarIndicator bar = indicator as BarIndicator;

                // A bar is drawn only when both its BarPath and EmptyPath parts exist; a bar
                // missing either part falls to the needle branch and gets no geometry.
                if (bar != null && bar.BarPath != null && bar.EmptyPath != null)
                {
                    if (bar.UseRangeColor)
                    {
                        // In the two proportional modes, the bar builds a brush on BarPath and
                        // BarPath.Data is not rebuilt here.
                        if (bar.RangeColorMode == RangeColorMode.ProportionalBrush ||
                            bar.RangeColorMode == RangeColorMode.ProportionalLastRangesBrush)
                        {
                            bar.BuildProportionalBrush(bar.BarPath);
                        }
                        else
                        {
                            bar.BarPath.Data = GetBarGeometry(scale, bar, false);
                        }
                    }
                    else
                    {
                        bar.BarPath.Data = GetBarGeometry(scale, bar, false);
                    }

                    // The empty part is rebuilt in every mode, so the remainder of the scale
                    // always follows the current value.
                    bar.EmptyPath.Data = GetBarGeometry(scale, bar, true);

                    // A bar takes the whole scale area, matching the rectangle that
                    // ArrangeOverride gives bars.
                    bar.Width = scale.OriginalSize.Width;
                    bar.Height = scale.OriginalSize.Height;

                    bar.Measure(scale.OriginalSize);
                }
                else
                { 
                    Needle needle = indicator as Needle;

                    if (needle != null)
                    {
                        // Resize sets the needle's Height from its radius plus its tail, and the
                        // measure that follows is unbounded, like the one MeasureOverride uses for
                        // plain children.
                        needle.Resize();
                        needle.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    }
                }

                // Every indicator whose scale has a ParentSize gets its value-change handling and
                // tooltip here, whatever its type.
                ScaleObject.OnValueChanged(indicator);
                scale.PrepareTooltipForScaleObject(indicator, indicator);
            }
        }

        /// <summary>
        /// Only direct GraphicIndicator children are visited. Raising the change for Data makes
        /// bindings to the Data object, such as its format indexer, read their values again after
        /// the range check.
        /// </summary>
        private void Range_SizeChanged(object sender, System.EventArgs e)
        {
            foreach (UIElement child in Children)
            {
                GraphicIndicator indicator = child as GraphicIndicator;
                if (indicator != null)
                {
                    this.Ranges.CheckRange(indicator);
                    indicator.Data.RaiseDataPropertyChanged();
                }
            }
        }
    }
}
