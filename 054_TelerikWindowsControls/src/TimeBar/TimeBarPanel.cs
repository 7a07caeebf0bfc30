/*
 * Places each child at the horizontal position and width of its own time period, taken from the
 * child itself or from its DataContext. Measure and arrange both use the per-period width. The
 * offset is measured from the visible period start, and subclasses can move that origin by
 * overriding CalculateOffset.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.TimeBar {
    public class TimeBarPanel : TimeBarPanelBase {

        protected override Size ArrangeOverride(Size finalSize) {
            if (this.Slider == null) {
                return base.ArrangeOverride(finalSize);
            }

            Size result = base.ArrangeOverride(finalSize);

            this.UpdateScroll(result);

            foreach (FrameworkElement element in this.Children) {
                IPeriodSpan periodSpan = GetChildAsIPeriodSpan(element);
                // Children without a period are skipped in both layout passes.
                if (periodSpan == null) {
                    continue;
                }

                double itemSize = this.CalculateItemSize(periodSpan.Interval.Ticks);
                double offset = this.CalculateOffset(periodSpan.StartDate);

                element.Arrange(new Rect(offset, 0, itemSize, result.Height));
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

            foreach (FrameworkElement element in this.Children) {
                IPeriodSpan periodSpan = GetChildAsIPeriodSpan(element);
                if (periodSpan == null) {
                    continue;
                }

                double itemSize = this.CalculateItemSize(periodSpan.Interval.Ticks);
                element.Measure(new Size(itemSize, result.Height));
            }

            return result;
        }

        protected virtual double CalculateOffset(DateTime startDate) {
            // Periods starting before the visible start get a negative offset and are placed
            // partly or wholly left of the panel.
            long ticks = (startDate - this.VisiblePeriodStart).Ticks;
            return ticks * this.PixelsPerTick;
        }

        private static IPeriodSpan GetChildAsIPeriodSpan(FrameworkElement child) {
            // The element itself takes precedence; its DataContext is checked only when the
            // element does not implement IPeriodSpan.
            IPeriodSpan periodSpan = child as IPeriodSpan;

            if (periodSpan == null && child != null) {
                periodSpan = child.DataContext as IPeriodSpan;
            }

            return periodSpan;
        }
    }
}
