using System;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Contains methods that help manage selection ranges.
    /// </summary>
    internal static class SelectionRangeExtensions
    {
        #region CoerceToBoundsPreservingRange

        /// <summary>
        /// Coerces the range to the specified bounds and tries to preserve the length of the range if it fits within the bounds.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="leftBound">The left bound.</param>
        /// <param name="rightBound">The right bound.</param>
        /// <returns>The range coerced to the given bounds.</returns>
        public static SelectionRange<DateTime> CoerceToBoundsPreservingRange(this SelectionRange<DateTime> range, DateTime leftBound, DateTime rightBound)
        {
            // A reversed pair of bounds is rejected up front; equal bounds pass and collapse any
            // range to a single instant.
            if (rightBound < leftBound)
            {
                throw new ArgumentException("RightBound must be bigger than LeftBound");
            }

            DateTime newStart = range.Start;
            DateTime newEnd = range.End;

            // When the range already covers the bounds, or is at least as long as them, it cannot
            // fit, so it becomes exactly the bounds.
            if ((range.Start <= leftBound && range.End >= rightBound) ||
                (rightBound - leftBound <= range.End - range.Start))
            {
                newStart = leftBound;
                newEnd = rightBound;
            }
            else if (range.Start < leftBound)
            {
                // The range is shifted right rather than clipped, so its length survives: bounds
                // 10..50 with range 5..15 gives 10..20.
                newStart = leftBound;

                // Only one side can overflow here, because a range shorter than the bounds that
                // crossed both would have matched the first branch.
                newEnd += leftBound - range.Start;
            }
            else if (range.End > rightBound)
            {
                // The mirror case shifts the range left: bounds 10..50 with range 45..55 gives
                // 35..50.
                newEnd = rightBound;

                newStart -= range.End - rightBound;
            }

            return new SelectionRange<DateTime>(newStart, newEnd);
        }

        #endregion

        #region CoerceRightToBounds

        /// <summary>
        /// Coerces the right (end) bound of the range enforcing the specified bounds and restrictions.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="leftBound">The left bound of the range.</param>
        /// <param name="rightBound">The right bound of the range.</param>
        /// <param name="minRange">Minimum range length.</param>
        /// <param name="maxRange">Maximum range length.</param>
        /// <returns>The coerced range.</returns>
        public static SelectionRange<DateTime> CoerceRightToBounds(this SelectionRange<DateTime> range, DateTime leftBound, DateTime rightBound, TimeSpan minRange, TimeSpan maxRange)
        {
            if (rightBound < leftBound)
            {
                throw new ArgumentException("RightBound must be bigger than LeftBound");
            }

            // Start is clamped first because this method anchors on the start and moves the end.
            range.Start = range.Start.CoerceToBounds(leftBound, rightBound);

            // An end before the clamped start collapses the range to zero length instead of
            // becoming inverted.
            if (range.End < range.Start)
            {
                range.End = range.Start;
            }
            else
            {
                range.End = range.End.CoerceToBounds(leftBound, rightBound);
            }

            // A zero or negative minRange turns off the minimum-length check.
            if (minRange > TimeSpan.Zero && range.End - range.Start < minRange)
            {
                // This guard keeps the later Subtract(minRange) from going below
                // DateTime.MinValue.
                if (range.End > DateTime.MinValue.Add(minRange))
                {
                    // The end grows from the start first, and then the start is pulled back, so a
                    // range pinned at rightBound still reaches minRange when there is room on the
                    // left.
                    range.End = range.Start.Add(minRange).CoerceToBounds(leftBound, rightBound);

                    // Both ends are clamped again, so a range wider than the bounds cannot escape;
                    // the result may then still be shorter than minRange.
                    range.Start = range.End.Subtract(minRange).CoerceToBounds(leftBound, rightBound);
                }
            }
            // maxRange runs after minRange, so if the two conflict, maxRange decides.
            if (maxRange > TimeSpan.Zero && range.End - range.Start > maxRange)
            {
                if (range.End > DateTime.MinValue.Add(maxRange))
                {
                    // The start stays put and the end is pulled in: start + maxRange.
                    range.End = range.Start.Add(maxRange).CoerceToBounds(leftBound, rightBound);

                    range.Start = range.End.Subtract(maxRange).CoerceToBounds(leftBound, rightBound);
                }
            }

            return range;
        }

        #endregion

        #region CoerceLeftToBounds

        /// <summary>
        /// Coerces the left (start) bound of the range enforcing the specified bounds and restrictions.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="leftBound">The left bound of the range.</param>
        /// <param name="rightBound">The right bound of the range.</param>
        /// <param name="minRange">Minimum range length.</param>
        /// <param name="maxRange">Maximum range length.</param>
        /// <returns>The coerced range.</returns>
        public static SelectionRange<DateTime> CoerceLeftToBounds(this SelectionRange<DateTime> range, DateTime leftBound, DateTime rightBound, TimeSpan minRange, TimeSpan maxRange)
        {
            if (rightBound < leftBound)
            {
                throw new ArgumentException("RightBound must be bigger than LeftBound");
            }

            // This mirrors CoerceRightToBounds: the end is the anchor and the start moves.
            range.End = range.End.CoerceToBounds(leftBound, rightBound);

            // A start after the end collapses the range to zero length at the end.
            if (range.Start > range.End)
            {
                range.Start = range.End;
            }
            else
            {
                range.Start = range.Start.CoerceToBounds(leftBound, rightBound);
            }

            if (minRange > TimeSpan.Zero && range.End - range.Start < minRange)
            {
                if (range.End > DateTime.MinValue.Add(minRange))
                {
                    // The start is moved back from the end first, and then the end is pushed
                    // forward if the start hit leftBound.
                    range.Start = range.End.Subtract(minRange).CoerceToBounds(leftBound, rightBound);

                    range.End = range.Start.Add(minRange).CoerceToBounds(leftBound, rightBound);
                }
            }
            if (maxRange > TimeSpan.Zero && range.End - range.Start > maxRange)
            {
                if (range.End > DateTime.MinValue.Add(maxRange))
                {
                    // The end stays put and the start is pulled in: end - maxRange.
                    range.Start = range.End.Subtract(maxRange).CoerceToBounds(leftBound, rightBound);

                    range.End = range.Start.Add(maxRange).CoerceToBounds(leftBound, rightBound);
                }
            }

            return range;
        }

        #endregion

        #region CoerceRightToBoundsPreservingRange

        /// <summary>
        /// Coerces the right (end) bound of the range enforcing the specified bounds and restrictions.
        /// Tries to preserve the existing range length.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="leftBound">The left bound of the range.</param>
        /// <param name="rightBound">The right bound of the range.</param>
        /// <param name="minRange">Minimum range length.</param>
        /// <param name="maxRange">Maximum range length.</param>
        /// <returns>The coerced range.</returns>
        public static SelectionRange<DateTime> CoerceRightToBoundsPreservingRange(this SelectionRange<DateTime> range, DateTime leftBound, DateTime rightBound, TimeSpan minRange, TimeSpan maxRange)
        {
            // The range is first shifted into the bounds as a whole, and only then are the length
            // limits applied with the start as the anchor.
            range = range.CoerceToBoundsPreservingRange(leftBound, rightBound);
            range = range.CoerceRightToBounds(leftBound, rightBound, minRange, maxRange);

            return range;
        }

        #endregion
    }
}
