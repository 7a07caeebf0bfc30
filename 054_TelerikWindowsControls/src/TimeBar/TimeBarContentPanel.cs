/*
 * Lays out every child over the same rectangle. When the owning RadTimeBar virtualizes its
 * sparkline child, that rectangle is the panel's own size. Otherwise it is the whole period's
 * pixel width, shifted left so the visible part of the period lines up with the panel.
 */
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar {
    public class TimeBarContentPanel : TimeBarPanelBase {
        #region Properties

        private RadTimeBar owner;
        /// <summary>
        /// The owner is looked up once and cached; while no RadTimeBar ancestor is found, the
        /// lookup is retried on each access.
        /// </summary>
        private RadTimeBar TimeBar {
            get {
                if (this.owner == null) {
                    this.owner = this.GetParent<RadTimeBar>();
                }

                return this.owner;
            }
        }

        private bool IsVirtualizing {
            get {
                var timeBar = this.TimeBar;
                // All four conditions must hold; without an owner the panel uses the full-period
                // width.
                return timeBar != null && timeBar.EnableSparklineVirtualization && 
                    timeBar.VirtualizedChild != null && timeBar.VirtualizedChild.IsVirtualizationEnabled;
            }
        }

        #endregion

        protected override Size ArrangeOverride(Size finalSize) {
            if (this.Slider == null) {
                return base.ArrangeOverride(finalSize);
            }

            Size result = base.ArrangeOverride(finalSize);

            this.UpdateScroll(result);

            double itemSize = result.Width;
            double offset = 0;
            // When virtualizing, children keep offset 0 and the arranged width.
            if (!this.IsVirtualizing) {
                itemSize = this.CalculateItemSize();
                // E.g. a 10-day period whose visible part starts 2 days in, at 50 pixels per day,
                // gives width 500 and offset -100.
                offset = this.CalculateOffset();
            }

            foreach (FrameworkElement element in this.Children) {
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

            // Same width choice as ArrangeOverride: the whole available size when virtualizing,
            // otherwise the full period's width.
            Size itemSize = this.IsVirtualizing ? result : new Size(this.CalculateItemSize(), result.Height);

            foreach (FrameworkElement element in this.Children) {
                element.Measure(itemSize);
            }

            return result;
        }

        private double CalculateItemSize() {
            long ticks = (this.PeriodEnd - this.PeriodStart).Ticks;
            return ticks * this.PixelsPerTick;
        }

        private double CalculateOffset() {
            long ticks = (this.VisiblePeriodStart - this.PeriodStart).Ticks;
            // Negated because the content must move left as the visible start moves later than the
            // period start.
            return ticks * this.PixelsPerTick * -1;
        }
    }
}
