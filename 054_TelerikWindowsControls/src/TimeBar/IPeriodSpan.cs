/*
 * A time period with a start date, an end date and an interval length.
 */
using System;

namespace Telerik.Windows.Controls.TimeBar
{
    public interface IPeriodSpan
    {
        DateTime EndDate { get; }

        TimeSpan Interval { get; }

        DateTime StartDate { get; }
    }
}
