namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// Defines the column data point used when assigning <see cref="ItemStyle"/> to the 
    /// <see cref="RadSparkline.Indicators"/> and <see cref="RadSparkline.Markers"/>.
    /// </summary>
    public class ColumnDataPoint : VisualDataPoint
    {
        public ColumnDataPoint()
        {
            // NaN marks the geometry as not yet computed, until ranges or values trigger a
            // rescale.
            this.YTopPoint = double.NaN;
            this.YBottomPoint = double.NaN;
            this.XRelativePoint = double.NaN;
        }

        /// <summary>
        /// Gets the relative height of the column.
        /// </summary>
        /// <value>The relative height of the column.</value>
        public double YTopPoint { get; set; }

        /// <summary>
        /// Gets the relative y-coordinate of the bottom point of the column.
        /// </summary>
        /// <value>The relative y-coordinate of the bottom point of the column.</value>
        public double YBottomPoint { get; set; }

        /// <summary>
        /// Gets the relative X point.
        /// </summary>
        /// <value>The relative X point.</value>
        public double XRelativePoint { get; set; }

        public double YRelativeHeight
        {
            get
            {
                // Height in relative units. For example, top 0.8 and bottom 0.3 give 0.5.
                return this.YTopPoint - this.YBottomPoint;
            }
        }

        internal override void OnXIndexChanged()
        {
            base.OnXIndexChanged();
            this.ReScaleTopBottomPoints();
        }

        protected override void OnDataRangeChanged()
        {
            this.ReScaleTopBottomPoints();
        }

        protected override void OnDataValueChanged()
        {
            this.ReScaleTopBottomPoints();
        }

        private void ReScaleTopBottomPoints()
        {
            this.XRelativePoint = this.XRange.ScaleToRange(this.XValue.Value);

            // Defaults for a zero-width Y range: the column fills the full height, from 0 to 1.
            double yRelativePoint1 = 1;
            double yRelativePoint2 = 0;

            if (this.YRange.Delta != 0)
            {
                if (this.YValue != null)
                {
                    yRelativePoint1 = this.YRange.ScaleToRange(this.YValue.Value);
                }
                    
                // The baseline is 0 when the range spans zero. Otherwise it is the edge nearest
                // zero. For example, the range 5 to 10 puts the base at Min, and the range -10 to
                // -5 puts it at Max.
                if (this.YRange.Contains(0))
                {
                    yRelativePoint2 = this.YRange.ScaleToRange(0);
                }
                else if (this.YRange.Min > 0)
                {
                    yRelativePoint2 = this.YRange.ScaleToRange(this.YRange.Min);
                }
                else 
                {
                    yRelativePoint2 = this.YRange.ScaleToRange(this.YRange.Max);
                }
            }
            else if (this.YValue == 0 && this.YValue != null)
            {
                yRelativePoint1 = 0;
            }

            // Top and bottom are sorted, so negative values still give a non-negative height.
            this.YTopPoint = Math.Max(yRelativePoint1, yRelativePoint2);
            this.YBottomPoint = Math.Min(yRelativePoint1, yRelativePoint2);
        }
    }
}
