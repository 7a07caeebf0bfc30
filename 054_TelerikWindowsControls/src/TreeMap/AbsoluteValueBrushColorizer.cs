namespace Telerik.Windows.Controls.TreeMap
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents a color mapping based on a range of values.
    /// </summary>
    [Obsolete("Use ValueBrushColorizer instead.")]
    public sealed class AbsoluteValueBrushColorizer : BrushColorizerBase
    {
        /// <summary>
        /// Selects a brush given a data item.
        /// </summary>
        /// <param name="item">The source from which the parameters will be taken.</param>
        /// <returns>The <see cref="System.Windows.Media.Brush"/> selected for this item.</returns>
        public override Brush SelectBrush(double item)
        {
            // RangeMinimum and RangeMaximum default to NaN and every comparison with NaN is false,
            // so unless both are set no brush matches and DefaultBrush is returned. A brush range
            // includes both of its ends, and the first matching brush in collection order wins.
            RangeBrush range = this.Brushes
                           .FirstOrDefault(b => item >= RangeMinimum && item <= RangeMaximum && ((item >= b.From && item < b.To) || (item > b.From && item <= b.To)));

            if (range != null)
            {
                return range.Brush;
            }

            return this.DefaultBrush;
        }
    }
}
