/*
 * Nullable period start, end and visible range, an owning FrameworkElement, and a read-only flag
 * for whether virtualization is enabled.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    internal interface ISupportsDateTimeVirtualization
    {
        DateTime? PeriodStart { get; set; }

        DateTime? PeriodEnd { get; set; }

        SelectionRange<DateTime>? VisiblePeriod { get; set; }

        FrameworkElement Owner { get; set; }

        bool IsVirtualizationEnabled { get; }
    }
}
