/*
 * Clamping helpers for DateTime values. They keep a date inside given bounds, or add a span while
 * saturating at DateTime.MinValue or DateTime.MaxValue, so the DateTime constructor is not reached
 * with an out-of-range tick count.
 */
using System;

namespace Telerik.Windows.Controls.TimeBar
{
    internal static class DateTimeExtensions
    {
        /// <summary>
        /// The lower check runs first. With bounds of 10 and 20 ticks, a date of 5 gives 10, 25
        /// gives 20, and 15 is returned unchanged.
        /// </summary>
        public static DateTime CoerceToBounds(this DateTime date, DateTime leftBound, DateTime rightBound)
        {
            if (date < leftBound)
            {
                date = leftBound;
            }
            else if (date > rightBound)
            {
                date = rightBound;
            }

            return date;
        }

        /// <summary>
        /// Only raises the date to leftBound; there is no upper limit.
        /// </summary>
        public static DateTime CoerceRightBound(this DateTime date, DateTime leftBound)
        {
            if (date < leftBound)
            {
                date = leftBound;
            }

            return date;
        }

        /// <summary>
        /// Saturates at the top only. A tick sum at or above DateTime.MaxValue.Ticks returns
        /// MaxValue, while a sum below zero reaches the DateTime constructor, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime AddTicksToMax(this DateTime date, TimeSpan timeSpan)
        {
            var longResult = date.Ticks + timeSpan.Ticks;

            if (longResult >= DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }
            else
            {
                return new DateTime(longResult);
            }
        }

        /// <summary>
        /// Both overloads saturate at either end, so adding minus one day to DateTime.MinValue
        /// yields MinValue rather than an exception.
        /// </summary>
        public static DateTime AddToExtrema(this DateTime date, TimeSpan timeSpan)
        {
            if (date.Ticks + timeSpan.Ticks <= DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            else if (date.Ticks + timeSpan.Ticks >= DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }
            else
            {
                return date + timeSpan;
            }
        }

        public static DateTime AddToExtrema(this DateTime date, long ticks)
        {
            if (date.Ticks + ticks <= DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            else if (date.Ticks + ticks >= DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }
            else
            {
                return new DateTime(date.Ticks + ticks);
            }
        }
    }
}
