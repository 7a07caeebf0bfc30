using System;

namespace Telerik.Windows.Controls.TimeBar
{
	/// <summary>
	/// Contains utility and helper methods for <see cref="TimeSpan"/>s.
	/// </summary>
	internal static class TimeSpanExtensions
	{
        /// <summary>
        /// Coerces the TimeSpan to the specified bounds.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="leftBound">The left bound.</param>
        /// <param name="rightBound">The right bound.</param>
        /// <returns>The <see cref="TimeSpan"/> coerced to the bounds.</returns>
        public static TimeSpan CoerceToBounds(this TimeSpan range, DateTime leftBound, DateTime rightBound)
        {
            // The span is clamped to 0..(rightBound - leftBound); a negative span becomes zero,
            // not its absolute value.
            TimeSpan max = rightBound - leftBound;

            if (range <= TimeSpan.Zero)
            {
                range = TimeSpan.Zero;
            }
            else if (range > max)
            {
                range = max;
            }

            return range;
        }
	}
}
