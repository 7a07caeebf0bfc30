using System;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// This class declared extension methods for the IProgress interface.
    /// </summary>
    public static class ProgressExtensions
    {
        #region Methods

        /// <summary>
        /// Transforms this instance of the IProgress interface to new implementation that could report types different from the current one. The provided adapter function will be applied for each value that needs to be reported.
        /// </summary>
        public static IProgress<TOut> Adapt<TIn, TOut>(this IProgress<TIn> progress, Func<TOut, TIn> adapter)
        {
            // The type parameters are swapped relative to ProgressAdapter: the result accepts TOut
            // and forwards TIn to this instance.
            return new ProgressAdapter<TOut, TIn>(progress, adapter);
        }

        public static IProgress<long> Adapt(this IProgress<Percentage> progress, long maxValue)
        {
            return progress.Adapt<Percentage, long>(x =>
            {
                double doubleValue = maxValue;
                // Scales a count to a percentage, e.g. maxValue 200 with 50 reported gives 25%.
                // Counts beyond maxValue plus the tolerance throw.
                return (Percentage)((x / doubleValue) * Percentage.MaxValue);
            });
        }
        #endregion Methods
    }
}
