/*
 * Splits a date range into back-to-back periods: the start is snapped down to its interval
 * boundary by the extractor delegate, then each period's end comes from the increment delegate and
 * becomes the next period's start, until periodEnd is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.TimeBar
{
    internal static class PeriodSpanGenerator
    {
        public static PeriodSpan[] GenerateModels(DateTime periodStart, DateTime periodEnd, Func<DateTime, DateTime> extractIntervalStartAction, Func<DateTime, DateTime> incrementAction)
        {
            DateTime start = extractIntervalStartAction(periodStart);

            List<PeriodSpan> periodSpans = new List<PeriodSpan>();

            DateTime end;
            // The last period can run past periodEnd. If the snapped start is not before
            // periodEnd, the result is empty. For example, with a day interval, 10:30 on the 1st
            // up to midnight of the 3rd yields two days.
            for (DateTime currentDate = start; currentDate < periodEnd; currentDate = end)
            {
                end = incrementAction(currentDate);
                TimeSpan span = end - currentDate;

                periodSpans.Add(new PeriodSpan(currentDate, span));
            }

            return periodSpans.ToArray();
        }
    }
}
