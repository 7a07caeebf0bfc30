/*
 * Builds the featured measure of a bullet graph, choosing a bar form when the range includes 0 and
 * the plain form otherwise. The bar form reports its extent through ISupportsBarArrange, which
 * BarStackPanel reads. It recomputes length and offset whenever its value or range changes.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    
    public class FeaturedMeasure : MeasureBase
    {
        internal static FeaturedMeasure Create(AutoRange range, double value, Brush brush)
        {
            // Returns null for a NaN value, a missing brush or a null range.
            if (double.IsNaN(value) || brush == null || range == default(AutoRange))
            {
                return null;
            }

            FeaturedMeasure featuredMeasure;

            if (range.ContainsZero)
            {
                featuredMeasure = new BarFeaturedMeasure();
            }
            else
            {
                featuredMeasure = new FeaturedMeasure();
            }
            featuredMeasure.Brush = brush;
            ((IRequireRange)featuredMeasure).Range = range;
            // Value is assigned after Range, so the bar form's offset calculation, which reads the
            // range, has one available.
            featuredMeasure.Value = value;
            return featuredMeasure;
        }
    }

    public class BarFeaturedMeasure : FeaturedMeasure, ISupportsBarArrange
    {
        private double length;
        private double offset;

        double ISupportsBarArrange.Length
        {
            get { return this.length; }
        }
        double ISupportsBarArrange.Offset
        {
            get { return this.offset; }
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            this.CalculateLength();
            this.CalculateOffset();
        }

        protected override void OnRangeChanged()
        {
            base.OnRangeChanged();

            this.CalculateLength();
            this.CalculateOffset();
        }

        private void CalculateLength()
        {
            this.length = Math.Abs(this.Value);
        }

        private void CalculateOffset()
        {
            AutoRange range = ((IRequireRange)this).Range;

            // Negative values run from the value up to 0, and others from 0 upward. On range -20
            // to 80, a value of -5 gives offset 15 and length 5, and 30 gives offset 20 and length
            // 30.
            if (this.Value < 0)
            {
                this.offset = range.Flatten(this.Value);
                return;
            }

            this.offset = Math.Abs(range.ActualMinValue);   
        }
    }
}
