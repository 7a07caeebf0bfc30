/*
 * Lays out bars along the bullet graph scale. Each child, or its DataContext, supplies an offset
 * and a length in scale units measured from the range minimum. The panel turns these into a
 * rectangle spanning the full cross size of the panel. Horizontal bars grow from the left and
 * vertical bars from the bottom.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System.Windows;

    public class BarStackPanel : BulletGraphClippingPanelBase
    {
        #region Internal methods
        
        internal override System.Windows.Rect GetHorizontalChildRect(AutoRange range, Size size, FrameworkElement child)
        {
            ISupportsBarArrange arrange = GetBarArrange(child);
            Rect result = new Rect();

            // Children with no ISupportsBarArrange source, or with a negative offset or length,
            // get an empty zero-size rectangle at the origin.
            if (arrange == null || arrange.Length < 0 || arrange.Offset < 0)
            {
                return result;
            }

            int x, width;

            // ScaleRange divides by the range delta without shifting, so on a range of -20 to 80
            // an offset of 20 and a length of 30 become the fractions 0.2 and 0.5.
            x = PositioningScalePanel.CalculateTickPosition(range.ScaleRange(arrange.Offset), size.Width);
            width = PositioningScalePanel.CalculateTickPosition(range.ScaleRange(arrange.Length + arrange.Offset), size.Width) - x;

            result.Width = width;
            result.Height = size.Height;
            result.X = x;
            result.Y = 0;
            return result;
        }

        internal override System.Windows.Rect GetVerticalChildRect(AutoRange range, Size size, FrameworkElement child)
        {
            ISupportsBarArrange arrange = GetBarArrange(child);
            Rect result = new Rect();

            if (arrange == null || arrange.Length < 0 || arrange.Offset < 0)
            {
                return result;
            }

            int y, height;

            // Fractions are subtracted from 1 so larger values sit higher; Y then lands on the
            // position of the bar's far end, y - height.
            y = PositioningScalePanel.CalculateTickPosition(1 - range.ScaleRange(arrange.Offset), size.Height);
            height = y - PositioningScalePanel.CalculateTickPosition(1 - range.ScaleRange(arrange.Length + arrange.Offset), size.Height);

            result.Width = size.Width;
            result.Height = height;
            result.X = 0;
            result.Y = y - height;

            return result;
        }

        #endregion

        private static ISupportsBarArrange GetBarArrange(FrameworkElement child)
        {
            if (child is ISupportsBarArrange)
            {
                return child as ISupportsBarArrange;
            }

            return child.DataContext as ISupportsBarArrange;
        }
    }
}
