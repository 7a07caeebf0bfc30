// Stand-in for Microsoft.Practices.TransientFaultHandling: ITransientErrorDetectionStrategy, ExponentialBackoff and
// RetryPolicy<T>.ExecuteAsync, the members the MSBuild tasks' upload service calls; the retrying is the Polly
// package's.
using System;
using System.Threading.Tasks;
using Polly;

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
        private readonly TimeSpan minBackoff;
        private readonly TimeSpan maxBackoff;
        private readonly TimeSpan deltaBackoff;

        public ExponentialBackoff(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
        {
            this.RetryCount = retryCount;
            this.minBackoff = minBackoff;
            this.maxBackoff = maxBackoff;
            this.deltaBackoff = deltaBackoff;
        }

        internal int RetryCount { get; private set; }

        /// <summary>
        /// The delay before retry number <paramref name="retry"/> (0 based).
        /// </summary>
        internal TimeSpan Delay(int retry)
        {
            double ticks = this.minBackoff.Ticks + (Math.Pow(2, retry) - 1) * this.deltaBackoff.Ticks;
            return TimeSpan.FromTicks((long)Math.Min(ticks, this.maxBackoff.Ticks));
        }
    }

    /// <summary>
    /// Runs an action again while it fails with what the strategy calls transient, waiting as the back-off says.
    /// </summary>
    public class RetryPolicy<T> where T : ITransientErrorDetectionStrategy, new()
    {
        private readonly IAsyncPolicy policy;

        public RetryPolicy(ExponentialBackoff retryStrategy)
        {
            var errorDetectionStrategy = new T();
            this.policy = Policy.Handle<Exception>(errorDetectionStrategy.IsTransient)
                .WaitAndRetryAsync(retryStrategy.RetryCount, attempt => retryStrategy.Delay(attempt - 1));
        }

        public Task ExecuteAsync(Func<Task> taskAction)
        {
            return this.policy.ExecuteAsync(taskAction);
        }
    }
}
