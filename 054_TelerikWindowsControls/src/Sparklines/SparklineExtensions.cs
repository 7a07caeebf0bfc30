/*
 * Computes the pixel rectangle of the normal band between a sparkline's normal-range bounds,
 * clipped to the current y-range and spanning the full control width.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Windows;

    internal static class SparklineExtensions
    {
        internal static Rect CalculateNormalRect(this ISupportsNormalRange normalRange, Size controlSize, DataRange yRange)
        {
            Rect normalRect = new Rect();

            // An empty Rect is returned when both bounds are NaN, or when neither bound lies
            // inside yRange.
            if (double.IsNaN(normalRange.NormalRangeTop) && double.IsNaN(normalRange.NormalRangeBottom))
            {
                return normalRect;
            }

            if (!yRange.Contains(normalRange.NormalRangeTop) && !yRange.Contains(normalRange.NormalRangeBottom))
            {
                return normalRect;
            }

            // A missing bound becomes an open end, bounds given in reverse order are swapped, and
            // both are then clamped to yRange.
            double givenTop = double.IsNaN(normalRange.NormalRangeTop) ? double.PositiveInfinity : normalRange.NormalRangeTop;
            double givenBottom = double.IsNaN(normalRange.NormalRangeBottom) ? double.NegativeInfinity : normalRange.NormalRangeBottom;
            double normalRangeTop = Math.Max(givenTop, givenBottom);
            double normalRangeBottom = Math.Min(givenTop, givenBottom);

            normalRangeTop = Math.Min(yRange.Max, normalRangeTop);
            normalRangeBottom = Math.Max(yRange.Min, normalRangeBottom);

            // Example: yRange 0..100, height 50 and a band of 20..60 give top 50 - 30 = 20 and
            // bottom 50 - 10 = 40, so the rectangle starts at y 20 with height 20.
            double topPoint = controlSize.Height - yRange.ScaleToRange(normalRangeTop) * controlSize.Height;
            double bottomPoint = controlSize.Height - yRange.ScaleToRange(normalRangeBottom) * controlSize.Height;
            return new Rect(0, topPoint, controlSize.Width, bottomPoint - topPoint);
        }
    }
}
