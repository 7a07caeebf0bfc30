/*
 * Computes win/loss bar geometry. Every bar has one end fixed at half the relative height, and the
 * sign of YValue picks the other end: the scaled Max for positive values and the scaled Min for
 * negative ones. As a result, all wins share one height and all losses share one height,
 * regardless of magnitude.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System;

    /// <summary>
    /// Defines the winloss data point used when assigning <see cref="ItemStyle"/> to the 
    /// <see cref="RadSparkline.Indicators"/> and <see cref="RadSparkline.Markers"/>.
    /// </summary>
    public class WinLossDataPoint : SparklineColumnDataPoint
    {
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
            double yRelativePoint1 = 0;
            double yRelativePoint2 = 0.5;

            // A null YValue fails all three comparisons and keeps the span from 0 to 0.5.
            if (this.YValue > 0)
            {
                // A flat range is not scaled; the fixed ends 1 and 0 are used instead.
                if (this.YRange.Delta == 0)
                {
                    yRelativePoint1 = 1;
                }
                else
                {
                    yRelativePoint1 = this.YRange.ScaleToRange(this.YRange.Max);
                }
            }
            else if (this.YValue < 0)
            {
                if (this.YRange.Delta == 0)
                {
                    yRelativePoint1 = 0;
                }
                else
                {
                    yRelativePoint1 = this.YRange.ScaleToRange(this.YRange.Min);
                }
            }
            else if (this.YValue == 0)
            {
                // Zero sets both ends to 0.5, giving a bar of no height.
                yRelativePoint1 = 0.5;
            }

            this.YTopPoint = Math.Max(yRelativePoint1, yRelativePoint2);
            this.YBottomPoint = Math.Min(yRelativePoint1, yRelativePoint2);

            this.XRelativePoint = this.XRange.ScaleToRange(this.XValue.Value);
        }
    }
}
