namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents a color mapping based on a range of values.
    /// </summary>
    [ContentProperty("Brushes")]
    public class ValueBrushColorizer : RangeColorizerBase
    {
        /// <summary>
        /// Identifies the <see cref="Brushes"/> property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BrushesProperty =
            System.Windows.DependencyProperty.Register("Brushes", typeof(RangeBrushCollection), typeof(ValueBrushColorizer), new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="DefaultBrush"/> property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DefaultBrushProperty =
            System.Windows.DependencyProperty.Register("DefaultBrush", typeof(System.Windows.Media.Brush), typeof(ValueBrushColorizer), new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueBrushColorizer"/> class.
        /// </summary>
        public ValueBrushColorizer()
        {
            this.Brushes = new RangeBrushCollection();
            this.DefaultBrush = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Gets or sets the brushes.
        /// </summary>
        [Description("Gets or sets the brushes.")]
        public RangeBrushCollection Brushes
        {
            get { return (RangeBrushCollection)this.GetValue(BrushesProperty); }
            set { this.SetValue(BrushesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default brush.
        /// </summary>
        [Description("Gets or sets the default brush.")]
        public Brush DefaultBrush
        {
            get { return (Brush)this.GetValue(DefaultBrushProperty); }
            set { this.SetValue(DefaultBrushProperty, value); }
        }

        /// <summary>
        /// Selects the brush boundaries based on absolute value.
        /// </summary>
        /// <param name="value">The value to select brush for.</param>
        /// <returns>The selected brush.</returns>
        protected override Brush SelectBrushInAbsoluteValues(double value)
        {
            // Identical to the older absolute brush colorizer: both range bounds must be set,
            // because NaN comparisons are false, and the first brush whose closed interval holds
            // the value wins.
            var range = Enumerable.FirstOrDefault<RangeBrush>(this.Brushes, rangeBrush => value >= this.RangeMinimum && value <= this.RangeMaximum &&
                    ((value >= rangeBrush.From && value < rangeBrush.To) || (value > rangeBrush.From && value <= rangeBrush.To)));

            if (range != null)
            {
                return range.Brush;
            }

            return this.DefaultBrush;
        }

        /// <summary>
        /// Selects the brush considering the values are relative (specified as percents between 0 and 1).
        /// </summary>
        /// <param name="value">The value to select brush for.</param>
        /// <returns>The selected brush.</returns>
        protected override Brush SelectBrushInRelativeValues(double value)
        {
            double rangeMin, rangeMax;
            this.GetActualRange(out rangeMin, out rangeMax);

            // Example: with a sibling range of 10 to 50, the value 30 gives ratio 0.5, which
            // matches a brush from 0.4 to 0.6.
            double ratio = (value - rangeMin) / (rangeMax - rangeMin);

            if (0.0 <= ratio && ratio <= 1.0)
            {
                RangeBrush range = this.Brushes
                                .FirstOrDefault(b => IsItemInRange(b, ratio));

                if (range != null)
                {
                    return range.Brush;
                }
            }

            return this.DefaultBrush;
        }

        private static bool IsItemInRange(RangeBrush item, double ratio)
        {
            // Both ends are included, so a ratio lying on a shared boundary goes to the earlier
            // brush in the collection.
            return (ratio >= item.From && ratio < item.To) || (ratio > item.From && ratio <= item.To);
        }
    }
}
