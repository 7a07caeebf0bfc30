/*
 * Builds numeric axis scales (a minimum, maximum, step and ascending tick list) from a value range
 * plus either a given step or a maximum number of intervals. The entry points treat NaN user
 * values as unset, fall back to the data range, validate, and then route to one of two families
 * chosen by AlignTicksToZero. The zero-aligned family snaps ticks to multiples of a step picked
 * from 1, 2, (2.5), 5, 10, 20 times a power of ten. The unaligned family picks integer steps from
 * 1 to 20 times a power of ten and starts ticks at a rounded minimum. In each family, unfixed ends
 * take the computed round values, fixed ends overwrite the first or last tick, and
 * IncludeZeroInRange pulls unfixed bounds to zero; invalid input yields a default 0..1 scale.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Telerik.Windows.Controls.AxisScale
{
    /// <summary>
    /// Every method is static and builds a new tick list per call; the only shared state is the
    /// candidate-step lists below, which the code here only reads.
    /// </summary>
    internal static class AxisScaleBuilder
    {
        /// <summary>
        /// Fixed flags mark bounds that must become the exact ends of the scale; unfixed bounds may
        /// widen to round values. Validation runs before the options are read, so a zero or
        /// negative range never reaches the Log10-based step search.
        /// </summary>
        internal static AxisScale CreateScaleByMaxIntervalsCount(double minimum, bool isMinimumFixed, double maximum, bool isMaximumFixed, int maxIntervalsCount, AxisScaleOptions options = AxisScaleOptions.AlignTicksToZero)
        {
            Exception ex;
            if (!ValidateByMaxIntervalsCountArguments(minimum, maximum, maxIntervalsCount, out ex))
            {
                // On invalid input a default 0..1 scale with step 1 and no ticks is returned; the
                // exception filled in by validation is not thrown here, so callers that must tell
                // this case apart should call IsScaleByMaxIntervalsCountValid first.
                return new AxisScale(0, 1, 1, new List<double>());
            }

            AxisScale scale = null;
            // The two flags are tested independently: IncludeZeroInRange only widens unfixed
            // bounds toward zero, while AlignTicksToZero selects the builder family. With the
            // default argument only alignment is on.
            bool includeZero = options.HasFlag(AxisScaleOptions.IncludeZeroInRange);
            bool zeroAligned = options.HasFlag(AxisScaleOptions.AlignTicksToZero);

            if (zeroAligned)
            {
                scale = CreateZeroAlignedScaleByMaxIntervalsCount(minimum, isMinimumFixed, maximum, isMaximumFixed, maxIntervalsCount, includeZero);
            }
            else
            {
                scale = CreateZeroUnalignedScaleByMaxIntervalsCount(minimum, isMinimumFixed, maximum, isMaximumFixed, maxIntervalsCount, includeZero);
            }

            return scale;
        }

        /// <summary>
        /// Same flow as the interval-count variant, but the caller supplies the step, so no step
        /// search runs and the tick count has no upper limit; the step must be finite and positive
        /// or the default 0..1 scale comes back.
        /// </summary>
        internal static AxisScale CreateScaleByStep(double minimum, bool isMinimumFixed, double maximum, bool isMaximumFixed, double step, AxisScaleOptions options = AxisScaleOptions.AlignTicksToZero)
        {
            Exception ex;
            if (!ValidateByStepArguments(minimum, maximum, step, out ex))
            {
                return new AxisScale(0, 1, 1, new List<double>());
            }

            AxisScale scale = null;
            bool includeZero = options.HasFlag(AxisScaleOptions.IncludeZeroInRange);
            bool zeroAligned = options.HasFlag(AxisScaleOptions.AlignTicksToZero);

            if (zeroAligned)
            {
                scale = CreateZeroAlignedScaleByStep(minimum, isMinimumFixed, maximum, isMaximumFixed, step, includeZero);
            }
            else
            {
                scale = CreateZeroUnalignedScaleByStep(minimum, isMinimumFixed, maximum, isMaximumFixed, step, includeZero);
            }

            return scale;
        }

        /// <summary>
        /// A user minimum or maximum that is not NaN replaces the data bound and is marked fixed; a
        /// set step takes precedence, and maxIntervalsCount is then ignored. Example: dataMin 3.7,
        /// dataMax 9.9, userMax 12, others NaN gives min 3.7 unfixed, max 12 fixed, built by
        /// interval count.
        /// </summary>
        internal static AxisScale CreateScale(double dataMin, double dataMax, int maxIntervalsCount, double userMin = double.NaN, double userMax = double.NaN, double userStep = double.NaN, AxisScaleOptions options = AxisScaleOptions.AlignTicksToZero)
        {
            bool isUserMinimumSet = !double.IsNaN(userMin);
            double min = isUserMinimumSet ? userMin : dataMin;

            bool isUserMaximumSet = !double.IsNaN(userMax);
            double max = isUserMaximumSet ? userMax : dataMax;

            bool isUserStepSet = !double.IsNaN(userStep);

            AxisScale scale;
            if (isUserStepSet)
            {
                scale = CreateScaleByStep(min, isUserMinimumSet, max, isUserMaximumSet, userStep, options);
            }
            else
            {
                scale = CreateScaleByMaxIntervalsCount(min, isUserMinimumSet, max, isUserMaximumSet, maxIntervalsCount, options);
            }

            return scale;
        }

        internal static bool IsScaleByMaxIntervalsCountValid(double minimum, double maximum, int maxIntervalsCount)
        {
            Exception ex;
            return ValidateByMaxIntervalsCountArguments(minimum, maximum, maxIntervalsCount, out ex);
        }

        internal static bool IsScaleByStepValid(double minimum, double maximum, double step)
        {
            Exception ex;
            return ValidateByStepArguments(minimum, maximum, step, out ex);
        }

        /// <summary>
        /// Uses the same NaN-means-unset resolution and step-versus-count choice as CreateScale, so
        /// a true result means CreateScale will not fall back to its default 0..1 scale for the
        /// same arguments.
        /// </summary>
        internal static bool IsScaleValid(double dataMin, double dataMax, int maxIntervalsCount, double userMin, double userMax, double userStep)
        {
            bool isUserMinimumSet = !double.IsNaN(userMin);
            double min = isUserMinimumSet ? userMin : dataMin;

            bool isUserMaximumSet = !double.IsNaN(userMax);
            double max = isUserMaximumSet ? userMax : dataMax;

            bool isUserStepSet = !double.IsNaN(userStep);

            bool isValid;
            if (isUserStepSet)
            {
                isValid = IsScaleByStepValid(min, max, userStep);
            }
            else
            {
                isValid = IsScaleByMaxIntervalsCountValid(min, max, maxIntervalsCount);
            }

            return isValid;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private static void ThrowExceptionIfInDebugMode(Exception ex)
        {
            throw ex;
        }

        /// <summary>
        /// Normalized candidate steps for the zero-aligned family, kept ascending because
        /// GetLargerRoundStep takes the first entry that is large enough.
        /// </summary>
        private static IEnumerable<double> stepsForZeroAlignedScale = new List<double>() { 1, 2, 5, 10, 20 };
        private static IEnumerable<double> stepsForZeroAlignedScaleIncludeTwoPointFive = new List<double>() { 1, 2, 2.5, 5, 10, 20 };

        /// <summary>
        /// The shared min/max checks run first, so a bounds error is reported before an
        /// interval-count error.
        /// </summary>
        private static bool ValidateByMaxIntervalsCountArguments(double min, double max, int maxIntervalsCount, out Exception ex)
        {
            if (!ValidateArguments(min, max, out ex))
            {
                return false;
            }

            // The step search divides the range by this count, so it must be at least 1.
            if (maxIntervalsCount < 1)
            {
                ex = new ArgumentException("MaxIntervalsCount must be positive.", "maxIntervalsCount");
                return false;
            }

            return true;
        }

        private static bool ValidateByStepArguments(double min, double max, double step, out Exception ex)
        {
            if (!ValidateArguments(min, max, out ex))
            {
                return false;
            }

            // NaN is tested separately because every comparison with NaN is false, so a NaN step
            // passes this check.
            if (step <= 0)
            {
                ex = new ArgumentException("Step can not be less than or equal to zero.", "step");
                return false;
            }

            if (double.IsNaN(step))
            {
                ex = new ArgumentException("Step can not be NaN.", "step");
                return false;
            }

            if (double.IsInfinity(step))
            {
                ex = new ArgumentException("Step can not be Infinity.", "step");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Bounds must be finite, with min strictly below max. Since comparisons with NaN are
        /// false, a NaN bound passes the first test and is caught by the NaN checks further down.
        /// </summary>
        private static bool ValidateArguments(double min, double max, out Exception ex)
        {
            ex = null;

            if (min >= max)
            {
                ex = new ArgumentException("Minimum can not be greater than or equal to maximum.", "min");
                return false;
            }

            if (double.IsInfinity(min))
            {
                ex = new ArgumentException("Minimum can not be Infinity.", "min");
                return false;
            }

            if (double.IsInfinity(max))
            {
                ex = new ArgumentException("Maximum can not be Infinity.", "max");
                return false;
            }

            if (double.IsNaN(min))
            {
                ex = new ArgumentException("Minimum can not be NaN.", "min");
                return false;
            }

            if (double.IsNaN(max))
            {
                ex = new ArgumentException("Maximum can not be NaN.", "max");
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only when every bit of flag is also set in flags, so a combined flag requires all
        /// of its parts.
        /// </summary>
        private static bool HasFlag(this AxisScaleOptions flags, AxisScaleOptions flag)
        {
            return (flags & flag) == flag;
        }

        #region Zero Aligned

        /// <summary>
        /// Adds fixed-bound handling to the plain zero-aligned builder. The step is found from the
        /// possibly zero-widened range, and fixed bounds then overwrite the end ticks, so the first
        /// or last interval can be shorter than the step. Example: min 3.7 fixed, max 9.9, five
        /// intervals: the temp scale is 2, 4, 6, 8, 10 with step 2, and replacing the first tick
        /// gives 3.7, 4, 6, 8, 10 with Minimum 3.7 and Maximum 10.
        /// </summary>
        private static AxisScale CreateZeroAlignedScaleByMaxIntervalsCount(double min, bool isMinFixed, double max, bool isMaxFixed, int maxIntervalsCount, bool inluceZeroInRange)
        {
            if (!isMinFixed && !isMaxFixed) // case 1 
            {
                // min and max are not fixed
                // will get the scale of the calculated range
                // and the produced min and max will be of the scale

                double newMin = inluceZeroInRange && 0 <= min ? 0 : min;
                // A range lying wholly on one side of zero is stretched to reach it: min 3.7
                // becomes 0, max -2 becomes 0. Ranges that already cross zero stay as they are.
                double newMax = inluceZeroInRange && max <= 0 ? 0 : max;
                return CreateZeroAlignedScaleByMaxIntervalsCount(newMin, newMax, maxIntervalsCount);
            }
            else if (isMinFixed && !isMaxFixed) // case 2
            {
                // minimum is fixed
                // maximum is not fixed

                // calculate a scale with a different upper bound in order to get the needed step:
                double newMax = inluceZeroInRange && max <= 0 ? 0 : max;
                AxisScale tempScale = CreateZeroAlignedScaleByMaxIntervalsCount(min, newMax, maxIntervalsCount);

                // then align the min of the temp scale using the fixed minimum
                tempScale.Ticks[0] = min;

                // The tick list changed above is the one handed on, so its first entry matches the
                // new Minimum.
                return new AxisScale(min, tempScale.Maximum, tempScale.Step, tempScale.Ticks);
            }
            else if (!isMinFixed && isMaxFixed == true) // case3
            {
                // minimum is not fixed
                // maximum is fixed

                // calculate a scale with a different lower bound in order to get the needed step:
                double newMin = inluceZeroInRange && 0 <= min ? 0 : min;
                AxisScale tempScale = CreateZeroAlignedScaleByMaxIntervalsCount(newMin, max, maxIntervalsCount);

                // then align the max of the temp scale using the fixed maximum
                tempScale.Ticks[tempScale.Ticks.Count - 1] = max;

                return new AxisScale(tempScale.Minimum, max, tempScale.Step, tempScale.Ticks);
            }
            else // case 4
            {
                // both boundaries are fixed

                // get a scale using the two bounds
                AxisScale scale = CreateZeroAlignedScaleByMaxIntervalsCount(min, max, maxIntervalsCount);

                // then align the ticks using the fixed values
                scale.Ticks[0] = min;
                // Only the ends move; the inner ticks stay on multiples of the step found for the
                // two bounds.
                scale.Ticks[scale.Ticks.Count - 1] = max;

                return new AxisScale(min, max, scale.Step, scale.Ticks);
            }
        }

        /// <summary>
        /// Finds a round step that fits the interval budget, then lays ticks on multiples of it.
        /// </summary>
        private static AxisScale CreateZeroAlignedScaleByMaxIntervalsCount(double min, double max, int maxIntervalsCount)
        {
            double step = CalculateStepForZeroAlignedScale(min, max, maxIntervalsCount);
            AxisScale scale = CreateZeroAlignedScaleByStep(min, max, step);
            return scale;
        }

        /// <summary>
        /// Same four fixed-bound cases as the interval-count overload, using the caller's step
        /// instead of a computed one.
        /// </summary>
        private static AxisScale CreateZeroAlignedScaleByStep(double min, bool isMinFixed, double max, bool isMaxFixed, double step, bool includeZeroInRange)
        {
            AxisScale scale = null;

            if (!isMinFixed && !isMaxFixed) // case 1 
            {
                // min and max are not fixed
                // will get the scale of the calculated range
                // and the produced min and max will be of the scale

                double newMin = includeZeroInRange && 0 <= min ? 0 : min;
                double newMax = includeZeroInRange && max <= 0 ? 0 : max;
                scale = CreateZeroAlignedScaleByStep(newMin, newMax, step);
            }
            else if (isMinFixed && !isMaxFixed) // case 2
            {
                // minimum is fixed
                // maximum is not fixed

                // calculate a scale with a different upper bound
                double newMax = includeZeroInRange && max <= 0 ? 0 : max;
                AxisScale tempScale = CreateZeroAlignedScaleByStep(min, newMax, step);

                // then align the min of the temp scale using the fixed minimum
                tempScale.Ticks[0] = min;

                scale = new AxisScale(min, tempScale.Maximum, tempScale.Step, tempScale.Ticks);
            }
            else if (!isMinFixed && isMaxFixed == true) // case3
            {
                // minimum is not fixed
                // maximum is fixed

                // calculate a scale with a different lower bound
                double newMin = includeZeroInRange && 0 <= min ? 0 : min;
                AxisScale tempScale = CreateZeroAlignedScaleByStep(newMin, max, step);

                // then align the max of the temp scale using the fixed maximum
                tempScale.Ticks[tempScale.Ticks.Count - 1] = max;

                scale = new AxisScale(tempScale.Minimum, max, tempScale.Step, tempScale.Ticks);
            }
            else // case 4
            {
                // both boundaries are fixed

                // get a scale using the two bounds
                scale = CreateZeroAlignedScaleByStep(min, max, step);

                // then align the ticks using the fixed values
                scale.Ticks[0] = min;
                scale.Ticks[scale.Ticks.Count - 1] = max;

                scale = new AxisScale(min, max, scale.Step, scale.Ticks);
            }

            return scale;
        }

        /// <summary>
        /// Snaps both ends outward to multiples of step and fills in ticks from the snapped
        /// minimum. Each tick is computed as alignedMin + step * n rather than accumulated, so
        /// rounding error does not build up. Example: min 3.7, max 9.9, step 2 gives alignedMin 2
        /// and alignedMax 10; the loop adds 2, 4, 6, 8 and stops at 10, then 10 is appended. When
        /// max is itself a multiple, such as 10, the loop stops before it, so it is not added
        /// twice.
        /// </summary>
        private static AxisScale CreateZeroAlignedScaleByStep(double min, double max, double step)
        {
            double alignedMin = Math.Floor(min / step) * step;
            double alignedMax = Math.Ceiling(max / step) * step;

            List<double> ticks = new List<double>();
            double tickValue = alignedMin;
            int iterations = 0;
            while (tickValue < max)
            {
                ticks.Add(tickValue);

                iterations++;
                tickValue = alignedMin + (step * iterations);
            }

            ticks.Add(alignedMax);
            AxisScale scale = new AxisScale(alignedMin, alignedMax, step, ticks);
            return scale;
        }

        /// <summary>
        /// Scales the per-interval width into a single-digit range by a power of ten, picks the
        /// next candidate at or above it, checks that the aligned range fits the budget, and scales
        /// back. Example: 0 to 150 with five intervals: width 30, log10Range 1, normalized 3, list
        /// with 2.5 used, pick 5; normalized bounds 0 and 15 give three intervals, so the step is 5
        /// * 10 = 50.
        /// </summary>
        private static double CalculateStepForZeroAlignedScale(double min, double max, int maxIntervalsCount)
        {
            // find how many times to increase the range of values to get a number greater than 1
            double range = Math.Abs(max - min);
            double singleIntervalRange = range / maxIntervalsCount;
            int log10Range = (int)(Math.Floor(Math.Log10(singleIntervalRange)));
            double normalizer = Math.Pow(10, -log10Range);

            double normalizedSingleIntervalRange = singleIntervalRange * normalizer;

            // The list is chosen from the unnormalized width, so a width of 30 allows 2.5 (that
            // is, 25), while a width of 3 does not.
            IEnumerable<double> steps = singleIntervalRange >= 10 ? stepsForZeroAlignedScaleIncludeTwoPointFive : stepsForZeroAlignedScale;

            // select a round step greater than the normalized single interval range
            double step = GetLargerRoundStep(normalizedSingleIntervalRange, steps);

            step = GetLargerStepIfCurrentStepProducesMoreIntervalsForZeroAlignedScale(min, max, maxIntervalsCount, step, steps, normalizer);

            // A 2.5 can result from bumping a 2 that gave too many intervals, and that 2.5 has not
            // been tested yet, so it is checked once more and may move up to 5.
            if (step == 2.5)
            {
                step = GetLargerStepIfCurrentStepProducesMoreIntervalsForZeroAlignedScale(min, max, maxIntervalsCount, step, steps, normalizer);
            }

            // transform the step back by applying reverse normalization
            step = step * Math.Pow(10, log10Range);

            return step;
        }

        /// <summary>
        /// Works in normalized units: the bounds are snapped outward to multiples of currentStep
        /// and the intervals between them are counted. At most one bump is made per call. In the
        /// 3.7 to 9.9 example the bounds snap to 2 and 10, giving four intervals, so 2 is kept.
        /// </summary>
        private static double GetLargerStepIfCurrentStepProducesMoreIntervalsForZeroAlignedScale(double min, double max, int maxIntervalsCount, double currentStep, IEnumerable<double> steps, double normalizerQuotient)
        {
            // calculate the new min and max, then check if they would produce more intervals than the maximum allowed.
            // if so get the larger round step
            // e.g.min = 3.7, max = 9.9, range = 6.2, range/count(5) = 1.24, step for interval = 2 - each interval's range shouldn't be less than 1.24 and shouldn't be greater than 2. 

            double normalizedMin = min * normalizerQuotient;
            double normalizedMax = max * normalizerQuotient;

            double alignedMin = Math.Floor(normalizedMin / currentStep) * currentStep;
            double alignedMax = Math.Ceiling(normalizedMax / currentStep) * currentStep;

            int intervalsCount = (int)Math.Ceiling((alignedMax - alignedMin) / currentStep);

            double newStep;
            if (intervalsCount <= maxIntervalsCount)
            {
                newStep = currentStep;
            }
            else
            {
                // Adding 0.1 moves the search past currentStep to the next larger candidate, since
                // neighbouring entries in these lists differ by at least 0.5; a step of 2 becomes
                // 2.5 or 5 depending on the list.
                newStep = GetLargerRoundStep(currentStep + 0.1, steps);
            }

            return newStep;
        }

        /// <summary>
        /// Returns the first candidate at or above step. When step exceeds every candidate, 1 is
        /// returned rather than the largest entry. Example: 1.24 in {1, 2, 5, 10, 20} gives 2.
        /// </summary>
        private static double GetLargerRoundStep(double step, IEnumerable<double> numericSteps)
        {
            double roundedStep = 1;
            foreach (double potentialStep in numericSteps)
            {
                if (step <= potentialStep)
                {
                    roundedStep = potentialStep;
                    break;
                }
            }

            return roundedStep;
        }

        #endregion

        #region Zero Unaligned

        /// <summary>
        /// In the unaligned counterpart, ticks start at a rounded minimum rather than at multiples
        /// of the step. When max is zero, or an unfixed non-positive max is pulled to zero, the
        /// scale is built downward so zero is the top tick; otherwise the four fixed-bound cases
        /// follow.
        /// </summary>
        private static AxisScale CreateZeroUnalignedScaleByMaxIntervalsCount(double min, bool isMinFixed, double max, bool isMaxFixed, int maxIntervalsCount, bool includeZeroInRange)
        {
            AxisScale scale = null;

            double newMax = includeZeroInRange && max <= 0 && !isMaxFixed ? 0 : max;

            // Also reached when max is zero without IncludeZeroInRange, including a fixed max of
            // zero.
            if (max == 0 || newMax == 0)
            {
                scale = CreateZeroUnalignedScaleByMaxIntervalsCountFromZeroToNegative(min, maxIntervalsCount);

                if (isMinFixed)
                {
                    // The lowest tick is at or below min, so replacing it can leave a first
                    // interval shorter than the step.
                    scale.Ticks[0] = min;
                    scale = new AxisScale(min, scale.Maximum, scale.Step, scale.Ticks);
                }

                return scale;
            }

            if (!isMinFixed && !isMaxFixed) // case 1
            {
                // min and max are not fixed
                // will get the scale of the calculated range
                // and the produced min and max will be of the scale

                double newMin = includeZeroInRange && 0 <= min ? 0 : min;
                // Example: min 3.7, max 9.9, five intervals gives step 2 and rounded minimum 3, so
                // the ticks are 3, 5, 7, 9, 11.
                scale = CreateZeroUnalignedScaleByMaxIntervalsCount(newMin, max, maxIntervalsCount);
            }
            else if (isMinFixed && !isMaxFixed) // case 2
            {
                // minimum is fixed
                // maximum is not fixed

                // calculate a scale with a different upper bound
                AxisScale tempScale = CreateZeroUnalignedScaleByMaxIntervalsCount(min, max, maxIntervalsCount);

                // then align the min of the temp scale using the fixed minimum
                tempScale.Ticks[0] = min;

                scale = new AxisScale(min, tempScale.Maximum, tempScale.Step, tempScale.Ticks);
            }
            else if (!isMinFixed && isMaxFixed == true) // case3
            {
                // minimum is not fixed
                // maximum is fixed

                // calculate a scale with a different lower bound
                double newMin = includeZeroInRange && 0 <= min ? 0 : min;
                AxisScale tempScale = CreateZeroUnalignedScaleByMaxIntervalsCount(newMin, max, maxIntervalsCount);

                // then align the max of the temp scale using the fixed maximum
                tempScale.Ticks[tempScale.Ticks.Count - 1] = max;

                scale = new AxisScale(tempScale.Minimum, max, tempScale.Step, tempScale.Ticks);
            }
            else // case 4
            {
                // both boundaries are fixed

                // get a scale using the two bounds
                scale = CreateZeroUnalignedScaleByMaxIntervalsCount(min, max, maxIntervalsCount);

                // then align the ticks using the fixed values
                scale.Ticks[0] = min;
                // Both end ticks are overwritten, so the first and last intervals are no longer
                // than the step.
                scale.Ticks[scale.Ticks.Count - 1] = max;

                scale = new AxisScale(min, max, scale.Step, scale.Ticks);
            }

            return scale;
        }

        /// <summary>
        /// The minimum is floored to the step's power of ten, not to a multiple of the step, so a
        /// 3.7 to 9.9 range with step 2 starts at 3 rather than 2.
        /// </summary>
        private static AxisScale CreateZeroUnalignedScaleByMaxIntervalsCount(double min, double max, int maxIntervalsCount)
        {
            double step;
            double minimumRoundedRelativeToStepOrder;
            CalculateStepAndRoundMinForZeroUnalignedScale(min, max, maxIntervalsCount, out step, out minimumRoundedRelativeToStepOrder);

            AxisScale scale = CreateZeroUnalignedScaleByStepFromFixedMinimum(minimumRoundedRelativeToStepOrder, max, step);
            return scale;
        }

        /// <summary>
        /// The step is found for the range min to 0, and ticks are laid downward from zero, so zero
        /// is always the top tick.
        /// </summary>
        private static AxisScale CreateZeroUnalignedScaleByMaxIntervalsCountFromZeroToNegative(double min, int maxIntervalsCount)
        {
            double step;
            double maximumRoundedRelativeToStepOrder;
            CalculateStepAndRoundMinForZeroUnalignedScale(min, 0, maxIntervalsCount, out step, out maximumRoundedRelativeToStepOrder);

            AxisScale scale = CreateZeroUnalignedScaleByStepFromFixedMaximum(min, 0, step);
            return scale;
        }

        /// <summary>
        /// The step's power of ten decides how far an unfixed minimum is floored: step 20 gives
        /// log10Step 1, so min 37 becomes 30. Case 2 starts exactly at the fixed minimum, case 3
        /// either climbs from zero or descends from the fixed maximum, and case 4 starts at the
        /// fixed minimum and overwrites only the last tick.
        /// </summary>
        private static AxisScale CreateZeroUnalignedScaleByStep(double min, bool isMinFixed, double max, bool isMaxFixed, double step, bool includeZeroInRange)
        {
            AxisScale scale = null;

            int log10Step = (int)Math.Floor(Math.Log10(step));

            double newMax = includeZeroInRange && max <= 0 && !isMaxFixed ? 0 : max;

            // When max is exactly zero but IncludeZeroInRange is off, control falls through to the
            // four cases below.
            if (newMax == 0)
            {
                if (includeZeroInRange)
                {
                    scale = CreateZeroUnalignedScaleByStepFromFixedMaximum(min, 0, step);

                    if (isMinFixed)
                    {
                        scale.Ticks[0] = min;
                        scale = new AxisScale(min, scale.Maximum, scale.Step, scale.Ticks);
                    }

                    return scale;
                }
            }

            if (!isMinFixed && !isMaxFixed) // case 1
            {
                // min and max are not fixed
                // will get the scale of the calculated range
                // and the produced min and max will be of the scale
                double newMin = CalculateFloorRelativeToOrderOfStepForZeroUnalignedScale(min, log10Step);
                // Zero is substituted only after flooring; a negative minimum such as -37 with
                // step 20 floors to -40 and is kept.
                double newNewMin = includeZeroInRange && 0 <= newMin ? 0 : newMin;
                scale = CreateZeroUnalignedScaleByStepFromFixedMinimum(newNewMin, newMax, step);
            }
            else if (isMinFixed && !isMaxFixed) // case 2
            {
                // minimum is fixed
                // maximum is not fixed

                // calculate a scale with a different upper bound
                scale = CreateZeroUnalignedScaleByStepFromFixedMinimum(min, newMax, step);
            }
            else if (!isMinFixed && isMaxFixed == true) // case3
            {
                // minimum is not fixed
                // maximum is fixed

                // calculate a scale with a different lower bound
                double newMin = includeZeroInRange && 0 <= min ? 0 : min;
                // Climbing from zero keeps zero as a tick; the last tick, the first one at or
                // above max, is then replaced by the fixed max.
                if (includeZeroInRange && 0 <= min)
                {
                    AxisScale tempScale = CreateZeroUnalignedScaleByStepFromFixedMinimum(0, max, step);
                    tempScale.Ticks[tempScale.Ticks.Count - 1] = max;

                    scale = new AxisScale(tempScale.Minimum, max, tempScale.Step, tempScale.Ticks);
                }
                else
                {
                    // Here newMin equals min, and ticks descend from the fixed max, so max is a
                    // tick and the lowest tick is the first one at or below min.
                    scale = CreateZeroUnalignedScaleByStepFromFixedMaximum(newMin, max, step);
                }
            }
            else // case 4
            {
                // both boundaries are fixed

                // get a scale using the two bounds
                AxisScale tempScale = CreateZeroUnalignedScaleByStepFromFixedMinimum(min, max, step);

                // then align the ticks using the fixed values            
                tempScale.Ticks[tempScale.Ticks.Count - 1] = max;

                scale = new AxisScale(tempScale.Minimum, max, tempScale.Step, tempScale.Ticks);
            }

            return scale;
        }

        /// <summary>
        /// Ticks run at fixedMin + n * step until one reaches max; that tick is appended and
        /// becomes Maximum, so Maximum can exceed max by up to one step. Example: fixedMin 3, max
        /// 9.9, step 2 gives 3, 5, 7, 9, 11. If fixedMin is already at or above max, it is the only
        /// tick.
        /// </summary>
        private static AxisScale CreateZeroUnalignedScaleByStepFromFixedMinimum(double fixedMin, double max, double step)
        {
            List<double> ticks = new List<double>();
            double tickValue = fixedMin;
            int iterations = 0;
            while (tickValue < max)
            {
                ticks.Add(tickValue);

                iterations++;
                tickValue = fixedMin + (iterations * step);
            }

            ticks.Add(tickValue);
            AxisScale scale = new AxisScale(fixedMin, tickValue, step, ticks);
            return scale;
        }

        /// <summary>
        /// Ticks run down at fixedMax - n * step until one is at or below min; that tick is
        /// appended and the list is reversed so it ascends. Example: min -7, fixedMax 0, step 2
        /// collects 0, -2, -4, -6, appends -8, and ends as -8, -6, -4, -2, 0 with Minimum -8.
        /// </summary>
        private static AxisScale CreateZeroUnalignedScaleByStepFromFixedMaximum(double min, double fixedMax, double step)
        {
            List<double> ticks = new List<double>();
            double tickValue = fixedMax;
            int iterations = 0;
            while (min < tickValue)
            {
                ticks.Add(tickValue);

                iterations++;
                tickValue = fixedMax - (iterations * step);
            }

            ticks.Add(tickValue);
            ticks.Reverse();
            AxisScale scale = new AxisScale(tickValue, fixedMax, step, ticks);
            return scale;
        }

        /// <summary>
        /// Tries candidates from the first one at or above the normalized width. For each, min is
        /// floored to the candidate's power of ten and the steps up to max are counted, stopping at
        /// the first candidate that fits. Example: 3.7 to 9.9, five intervals: width 1.24,
        /// candidate 2, roundedMin 3, ceil(6.9 / 2) = 4 steps, which fits.
        /// </summary>
        private static void CalculateStepAndRoundMinForZeroUnalignedScale(double min, double max, int maxIntervalsCount, out double step, out double roundedMin)
        {
            // Stays NaN only if the loop body never runs.
            roundedMin = double.NaN;

            // find how many times to increase the range of values to get a number greater than 1
            double range = Math.Abs(max - min);
            double singleIntervalRange = range / maxIntervalsCount;
            int log10Range = (int)(Math.Floor(Math.Log10(singleIntervalRange)));
            double normalizer = Math.Pow(10, -log10Range);
            double normalizedSingleIntervalRange = singleIntervalRange * normalizer;
            double unnormalizer = Math.Pow(10, log10Range);

            IEnumerable<double> steps = singleIntervalRange >= 10 ? stepsForZeroUnalignedScaleIncludeTwoPointFive : stepsForZeroUnalignedScale;
            // The largest candidate, 20, caps the search together with the limit of ten tries.
            double maxStep = steps.Max();

            // select a round step greater than the normalized single interval range
            for (int i = 0; i < 10 && normalizedSingleIntervalRange < maxStep; normalizedSingleIntervalRange++, i++)
            {
                // After a failed try the loop header adds 1, so 2 is followed by 3, while 2.5
                // becomes 3.5 and picks 4. If no candidate fits, the final step uses the value
                // after that extra increment.
                normalizedSingleIntervalRange = GetLargerRoundStep(normalizedSingleIntervalRange, steps);
                double unnormalizedStep = normalizedSingleIntervalRange * unnormalizer;

                // A normalized step of 10 or more has one more digit, so with log10Range 0 and
                // candidate 12, min 37 floors to 30.
                int log10Step = normalizedSingleIntervalRange < 10 ? log10Range : log10Range + 1;
                roundedMin = CalculateFloorRelativeToOrderOfStepForZeroUnalignedScale(min, log10Step);
                // A partial step counts as a whole one, so 6.9 / 2 gives 4.
                int stepsCount = (int)Math.Ceiling((max - roundedMin) / unnormalizedStep);
                if (stepsCount <= maxIntervalsCount)
                {
                    break;
                }
            }

            // transform the step back by applying reverse normalization
            step = normalizedSingleIntervalRange * Math.Pow(10, log10Range);
        }

        /// <summary>
        /// Floors value to a multiple of 10^orderOfStep: 37 at order 1 gives 30, -37 gives -40, and
        /// 3.7 at order 0 gives 3.
        /// </summary>
        private static double CalculateFloorRelativeToOrderOfStepForZeroUnalignedScale(double value, int orderOfStep)
        {
            double normalizedValue = value / Math.Pow(10, orderOfStep);
            double truncatedNormalizedValue = Math.Floor(normalizedValue);

            double deormalizedValue = truncatedNormalizedValue * Math.Pow(10, orderOfStep);
            return deormalizedValue;
        }

        /// <summary>
        /// Ceiling counterpart: 37 at order 1 gives 40, and -37 gives -30.
        /// </summary>
        private static double CalculateCeilingRelativeToOrderOfStepForZeroUnalignedScale(double value, int orderOfStep)
        {
            double normalizedValue = value / Math.Pow(10, orderOfStep);
            double truncatedNormalizedValue = Math.Ceiling(normalizedValue);

            double deormalizedValue = truncatedNormalizedValue * Math.Pow(10, orderOfStep);
            return deormalizedValue;
        }

        /// <summary>
        /// Integer candidates 1 to 20 for the unaligned search; they must stay ascending, and the
        /// largest entry bounds the search loop.
        /// </summary>
        private static IEnumerable<double> stepsForZeroUnalignedScale = new List<double>
        {
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            11,
            12,
            13,
            14,
            15,
            16,
            17,
            18,
            19,
            20
        };

        /// <summary>
        /// The same candidates with 2.5 added, used when the unnormalized interval width is at
        /// least 10.
        /// </summary>
        private static IEnumerable<double> stepsForZeroUnalignedScaleIncludeTwoPointFive = new List<double>
        {
            1,
            2,
            2.5,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            11,
            12,
            13,
            14,
            15,
            16,
            17,
            18,
            19,
            20
        };

        #endregion
    }
}
