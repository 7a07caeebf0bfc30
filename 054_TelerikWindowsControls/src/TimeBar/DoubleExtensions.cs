/*
 * Converts a tick count held as a double into a DateTime, clamping it to the DateTime range.
 */
using System;

namespace Telerik.Windows.Controls.TimeBar
{
    internal static class DoubleExtensions
    {
        #region General

        public static DateTime ToDateTime(this double number)
        {
            // Convert.ToInt64 rounds to the nearest integer with ties to even, so 2.5 becomes 2
            // ticks. It throws OverflowException for NaN or for values beyond the long range.
            var longNumber = System.Convert.ToInt64(number);

            if (longNumber < DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            else if (longNumber > DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }
            else
            {
                return new DateTime(longNumber);
            }
        }

        #endregion
    }
}
