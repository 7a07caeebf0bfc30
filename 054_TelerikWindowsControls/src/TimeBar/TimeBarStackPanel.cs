/*
 * Lays children end to end in child order, sizing each by its period length. Widths are snapped to
 * whole pixels and the dropped fraction is carried forward to the next child. Unlike TimeBarPanel,
 * a child counts only if the element itself implements IPeriodSpan. Positions come from
 * accumulated widths rather than from each child's start date.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar {
    public class TimeBarStackPanel : TimeBarPanelBase {
        protected override Size ArrangeOverride(Size finalSize) {
            if (this.Slider == null) {
                return base.ArrangeOverride(finalSize);
            }

            Size result = base.ArrangeOverride(finalSize);

            this.UpdateScroll(result);

            double offset = 0;
            double remainder = 0;
            double itemSize, nextRemainder;

            // The first child's gap from the visible start becomes the starting offset, and its
            // fraction seeds the remainder for the first width.
            if (Children.Count > 0){
                IPeriodSpan firstPeriodSpan = Children[0] as IPeriodSpan;
                long span = (firstPeriodSpan.StartDate - this.VisiblePeriodStart).Ticks;
                itemSize = this.CalculateItemSize(span, remainder, out nextRemainder);
                remainder = nextRemainder;
                offset = itemSize;
            }

            foreach (FrameworkElement element in this.Children) {
                IPeriodSpan periodSpan = element as IPeriodSpan;
                if (periodSpan == null) {
                    continue;
                }

                itemSize = this.CalculateItemSize(periodSpan.Interval.Ticks, remainder, out nextRemainder);
                remainder = nextRemainder;

                element.Arrange(new Rect(offset, 0, itemSize, result.Height));

                // Offsets accumulate, so a child's x position depends on the widths of all earlier
                // period children, not on its own StartDate.
                offset += itemSize;
            }

            return result;
        }

        protected override Size MeasureOverride(Size availableSize) {
            if (this.Slider == null) {
                return base.MeasureOverride(availableSize);
            }

            Size result = CalculateAvailableSize(availableSize);

            if (result.Width == 0 || result.Height == 0) {
                // The owner has not been measured/arranged yet.
                return Size.Empty;
            }

            this.UpdateScroll(result);

            // Measurement starts the remainder chain at 0, without the leading gap used in
            // ArrangeOverride.
            double remainder = 0;
            double itemSize, nextRemainder;

            foreach (FrameworkElement element in this.Children) {
                IPeriodSpan periodSpan = element as IPeriodSpan;
                if (periodSpan == null) {
                    continue;
                }

                itemSize = this.CalculateItemSize(periodSpan.Interval.Ticks, remainder, out nextRemainder);
                remainder = nextRemainder;

                element.Measure(new Size(itemSize, result.Height));
            }

            return result;
        }

        protected double CalculateItemSize(long ticks, double remainderIn, out double remainderOut) {
            // E.g. three widths of 10.4 give 10 (carry 0.4), then 10.8 floored to 10 (carry 0.8),
            // then 11.2 floored to 11 (carry 0.2): 31 pixels against 31.2, so the rounding error
            // never reaches a full pixel.
            double size = this.CalculateItemSize(ticks) + remainderIn;

            double itemSize = Math.Floor(size);
            remainderOut = size - itemSize;

            return itemSize;
        }
    }
}
