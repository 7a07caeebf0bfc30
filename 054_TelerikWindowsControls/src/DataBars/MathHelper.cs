/*
 * Maps a value to its fraction of a minimum-to-maximum range, optionally clamped to 0..1, and
 * tests doubles for being finite.
 */
using System;
namespace Telerik.Windows.Controls.DataBars
{
	internal static class MathHelper
	{
		internal static double NormalizeValue(double value, double minimum, double maximum)
		{
			// This keeps the divisor below positive and nonzero.
			if (minimum >= maximum)
			{
				throw new InvalidOperationException("The minimum value cannot be greater than or equal to the maximum value.");
			}

			// Example: 25 in [0, 100] gives 0.25; 150 gives 1.5, which Coerce clamps to 1.
			double normalizedValue = (value - minimum) / (maximum - minimum);

			return normalizedValue;
		}

		internal static double Coerce(double value)
		{
			if (value < 0)
				return 0;

			if (value > 1)
				return 1;

			return value;
		}

		internal static double NormalizeAndCoerceValue(double value, double minimum, double maximum)
		{
			double normalizedValue = NormalizeValue(value, minimum, maximum);
			double coercedValue = Coerce(normalizedValue);

			return coercedValue;
		}

		internal static bool IsANumber(double value)
		{
			if (double.IsNaN(value))
				return false;
			if (double.IsInfinity(value))
				return false;
			return true;
		}
	}
}
