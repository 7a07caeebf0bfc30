// Stand-in for Microsoft.Practices.TransientFaultHandling: ITransientErrorDetectionStrategy, ExponentialBackoff and
// RetryPolicy<T>.ExecuteAsync, the members the MSBuild tasks' upload service calls.
using System;
using System.Threading.Tasks;

namespace Microsoft.Practices.TransientFaultHandling
{
    /// <summary>
    /// Tells which failures are worth another try.
    /// </summary>
    public interface ITransientErrorDetectionStrategy
    {
        bool IsTransient(Exception ex);
    }

    /// <summary>
    /// Waits longer after each failed try: min + (2^n - 1) * delta, at most max, for up to retryCount retries.
    /// </summary>
    public class ExponentialBackoff
    {
        private readonly int retryCount;
        private readonly TimeSpan minBackoff;
        private readonly TimeSpan maxBackoff;
        private readonly TimeSpan deltaBackoff;

        public ExponentialBackoff(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
        {
            this.retryCount = retryCount;
            this.minBackoff = minBackoff;
            this.maxBackoff = maxBackoff;
            this.deltaBackoff = deltaBackoff;
        }

        /// <summary>
        /// The delay before retry number <paramref name="retry"/> (0 based), or false when no retry is left.
        /// </summary>
        public bool ShouldRetry(int retry, out TimeSpan delay)
        {
            delay = TimeSpan.Zero;
            if (retry >= this.retryCount)
            {
                return false;
            }

            double ticks = this.minBackoff.Ticks + (Math.Pow(2, retry) - 1) * this.deltaBackoff.Ticks;
            delay = TimeSpan.FromTicks((long)Math.Min(ticks, this.maxBackoff.Ticks));
            return true;
        }
    }

    /// <summary>
    /// Runs an action again while it fails with what the strategy calls transient, waiting as the back-off says.
    /// </summary>
    public class RetryPolicy<T> where T : ITransientErrorDetectionStrategy, new()
    {
        private readonly ExponentialBackoff retryStrategy;
        private readonly T errorDetectionStrategy = new T();

        public RetryPolicy(ExponentialBackoff retryStrategy)
        {
            this.retryStrategy = retryStrategy;
        }

        public async Task ExecuteAsync(Func<Task> taskAction)
        {
            for (int retry = 0; ; retry++)
            {
                TimeSpan delay;
                try
                {
                    await taskAction().ConfigureAwait(false);
                    return;
                }
                catch (Exception ex)
                {
                    if (!this.errorDetectionStrategy.IsTransient(ex) || !this.retryStrategy.ShouldRetry(retry, out delay))
                    {
                        throw;
                    }
                }

                await Task.Delay(delay).ConfigureAwait(false);
            }
        }
    }
}
