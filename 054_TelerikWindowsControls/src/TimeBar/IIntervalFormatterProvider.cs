/*
 * Supplies, for a given interval, arrays of DateTime-to-string formatters for labels and for
 * interval spans.
 */
using System;

namespace Telerik.Windows.Controls.TimeBar
{
    public interface IIntervalFormatterProvider
    {
        Func<DateTime, string>[] GetFormatters(IntervalBase interval);

        Func<DateTime, string>[] GetIntervalSpanFormatters(IntervalBase interval);
    }
}
