/*
 * Turns a visible DateTime selection range into a sequence of period spans.
 */
using System.Collections.Generic;

namespace Telerik.Windows.Controls.TimeBar
{
    public interface ITimeRangeGenerator
    {
        IEnumerable<IPeriodSpan> GetRanges(SelectionRange<System.DateTime> visibleRange);
    }
}
