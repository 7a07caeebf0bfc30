namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Represents a color mapping base class.
    /// </summary>
    public abstract class RangeColorizerBase : ColorMapping, ISupportValuePath
    {
        /// <summary>
        /// Identifies the <see cref="RangeMinimum"/> property.
        /// </summary>
        public static readonly DependencyProperty RangeMinimumProperty =
            DependencyProperty.Register("RangeMinimum", typeof(double), typeof(RangeColorizerBase), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the <see cref="RangeMaximum"/> property.
        /// </summary>
        public static readonly DependencyProperty RangeMaximumProperty =
            DependencyProperty.Register("RangeMaximum", typeof(double), typeof(RangeColorizerBase), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the <see cref="ValuePath"/> property.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty =
            DependencyProperty.Register("ValuePath", typeof(string), typeof(RangeColorizerBase), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="IsAbsolute"/> property.
        /// </summary>
        public static readonly DependencyProperty IsAbsoluteProperty =
            DependencyProperty.Register("IsAbsolute", typeof(bool), typeof(RangeColorizerBase), new PropertyMetadata(false));

        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this base.
        /// </summary>
        internal RangeColorizerBase()
        {
        }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        [Description("Gets or sets the minimum.")]
        public double RangeMinimum
        {
            get { return (double)this.GetValue(RangeMinimumProperty); }
            set { this.SetValue(RangeMinimumProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        [Description("Gets or sets the maximum.")]
        public double RangeMaximum
        {
            get { return (double)this.GetValue(RangeMaximumProperty); }
            set { this.SetValue(RangeMaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value path.
        /// </summary>
        [Description("Gets or sets the value path.")]
        public string ValuePath
        {
            get { return (string)this.GetValue(ValuePathProperty); }
            set { this.SetValue(ValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the is absolute.
        /// </summary>
        [Description("Gets or sets the is absolute.")]
        public bool IsAbsolute
        {
            get { return (bool)this.GetValue(IsAbsoluteProperty); }
            set { this.SetValue(IsAbsoluteProperty, value); }
        }

        internal double DataMinimum { get; set; }

        internal double DataMaximum { get; set; }

        /// <summary>
        /// Selects the brush depending on the type of the values of the colorizer.
        /// </summary>
        /// <param name="value">The value to select brush for.</param>
        /// <returns>The selected brush.</returns>
        public virtual Brush SelectBrush(double value)
        {
            // IsAbsolute is false by default, so values are read as relative unless it is switched
            // on.
            if (this.IsAbsolute)
            {
                return this.SelectBrushInAbsoluteValues(value);
            }

            return this.SelectBrushInRelativeValues(value);
        }

        /// <summary>
        /// Copies the value range of the item's siblings, held on the parent tile, into DataMinimum
        /// and DataMaximum. When the item has no parent tile, the previous values stay in place.
        /// </summary>
        internal override void Prepare(RadTreeMapItem item)
        {
            var container = item.ParentOfType<RadTreeMapItem>();
            if (container != null)
            {
                this.DataMinimum = container.ChildrenDataRange.Start;
                this.DataMaximum = container.ChildrenDataRange.End;
            }
        }

        /// <summary>
        /// Prepare is expected to run first, so that relative values are measured against the
        /// siblings of this item.
        /// </summary>
        internal override void Apply(RadTreeMapItem item)
        {
            if (item == null || this.TargetProperty == null)
            {
                return;
            }
            
            double baseValue = this.GetValueFromItem(item);
            Brush brush = this.SelectBrush(baseValue);

            item.SetValue(this.TargetProperty, brush);
        }

        /// <summary>
        /// Each bound falls back to the sibling data range unless RangeMinimum or RangeMaximum was
        /// set locally; a bound set only by a style or binding does not count as set. Each bound is
        /// chosen on its own.
        /// </summary>
        internal void GetActualRange(out double rangeMin, out double rangeMax)
        {
            rangeMin = this.DataMinimum;
            rangeMax = this.DataMaximum;

            if (this.IsLocalValueSet(RangeMinimumProperty))
            {
                rangeMin = this.RangeMinimum;
            }

            if (this.IsLocalValueSet(RangeMaximumProperty))
            {
                rangeMax = this.RangeMaximum;
            }
        }

        /// <summary>
        /// Selects the brush considering the values are relative (specified as percents between 0 and 1).
        /// </summary>
        /// <param name="value">The value to select brush for.</param>
        /// <returns>The selected brush.</returns>
        protected virtual Brush SelectBrushInRelativeValues(double value)
        {
            return null;
        }

        /// <summary>
        /// Selects the brush boundaries based on absolute value.
        /// </summary>
        /// <param name="value">The value to select brush for.</param>
        /// <returns>The selected brush.</returns>
        protected virtual Brush SelectBrushInAbsoluteValues(double value)
        {
            return null;
        }
    }
}
