/*
 * Positions children relative to the whole period's start rather than the visible start, with the
 * pixel scale computed from the whole period's tick count, so the layout does not scroll.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar {
    public class TimeBarNonScrollingPanel : TimeBarPanel {

        protected override double CalculateOffset(DateTime startDate) {
            long ticks = (startDate - this.PeriodStart).Ticks;
            return ticks * this.PixelsPerTick;
        }

        protected override double CalculatePixelsPerTick(double size) {
            return CalculatePixelsPerTick(size, 
                this.PeriodEnd.Ticks - this.PeriodStart.Ticks);
        }
    }
}
