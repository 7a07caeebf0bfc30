/*
 * Places each child at the point on the scale given by its measure value, at its desired size and
 * centred across the panel. Children whose value lies outside the range get an empty rectangle.
 * Horizontal placement runs left to right and vertical placement bottom to top.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System;
    using System.Windows;

    public class PositioningPanel : BulletGraphClippingPanelBase
    {
        #region Protected methods

        internal override System.Windows.Rect GetHorizontalChildRect(AutoRange range, Size size, FrameworkElement child)
        {
            double measuredValue = GetMeasureValue(child);

            Rect rect = new Rect();

            if (!range.Contains(measuredValue))
            {
                return rect;
            }

            int start, length;
            // The position is a fraction of the axis from ScaleToRange; start and length come from
            // CalculateElementStartAndLength, which is given the child's desired width.
            PositioningScalePanel.CalculateElementStartAndLength(
                range.ScaleToRange(measuredValue),
                size.Width,
                child.DesiredSize.Width,
                null,
                child.DesiredSize.Width,
                false,
                out start,
                out length);

            rect.Width = length;
            rect.Height = child.DesiredSize.Height;
            rect.X = start;
            // Math.Ceiling rounds the centring offset up: a panel height of 20 and a child height
            // of 7 give Y = 7.
            rect.Y = Math.Ceiling((size.Height - rect.Height) / 2);

            return rect;
        }

        internal override System.Windows.Rect GetVerticalChildRect(AutoRange range, Size size, FrameworkElement child)
        {
            double measuredValue = GetMeasureValue(child);
            Rect rect = new Rect();

            if (!range.Contains(measuredValue))
            {
                return rect;
            }

            int start, length;

            // The fraction is flipped so higher values sit nearer the top.
            PositioningScalePanel.CalculateElementStartAndLength(
                1 - range.ScaleToRange(measuredValue),
                size.Height,
                child.DesiredSize.Height,
                null,
                child.DesiredSize.Height,
                true,
                out start,
                out length);

            rect.Width = child.DesiredSize.Width;
            rect.Height = length;
            rect.X = Math.Ceiling((size.Width - rect.Width) / 2);
            rect.Y = start;

            return rect;
        }

        #endregion
    }
}
