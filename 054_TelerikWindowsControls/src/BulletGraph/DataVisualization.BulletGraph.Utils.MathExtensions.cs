/*
 * Decimal-based helpers that truncate or round a number at a power-of-ten position chosen by
 * precision; AutoRange uses them when rounding its minimum.
 */
using System;

namespace Telerik.Windows.Controls.BulletGraph
{
    internal static class MathExtensions
    {
        public static double Truncate(double number, double precision)
        {            
            double precisionMultiplier = Math.Pow(10, precision);
            number = number * precisionMultiplier;

            // Truncate(1.568, 1) gives 1.5, and a negative precision works on tens, so
            // Truncate(1234, -2) gives 1200.
            return Convert.ToDouble(decimal.Truncate((decimal)number) / (decimal)precisionMultiplier);
        }

        public static double Round(double number, double precision)
        {
            double precisionMultiplier = Math.Pow(10, precision);
            number = number / precisionMultiplier;
            // Math.Round rounds halves to even, so Round(1250, 2) gives 1200.
            number = Math.Round(number);

            return Convert.ToDouble((decimal)number * (decimal)precisionMultiplier);
        }
    }
}
