namespace Telerik.BlackDragon.Common.Tasks
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Finished tasks, and ways of running tasks around other work.
    /// </summary>
    public static class TaskHelpers
    {
        public static Task Completed()
        {
            return TaskCompletionSource.CompletedTask;
        }

        public static Task<T> FromResult<T>(T result)
        {
            return TaskCompletionSource.New(result);
        }

        public static Task<T> Canceled<T>()
        {
            return TaskCompletionSource.NewCanceled<T>();
        }

        public static Task FromError(Exception exception)
        {
            return FromError<object>(exception);
        }

        public static Task<T> FromError<T>(Exception exception)
        {
            var completionSource = new TaskCompletionSource<T>();
            completionSource.SetException(exception);
            return completionSource.Task;
        }

        /// <summary>
        /// Runs before, then the operation, and after once the operation has finished, whether it failed or not.
        /// </summary>
        public static async Task ExecuteTryFinallyOperation(Func<Task> operation, Action before, Action after)
        {
            before();
            try
            {
                await operation();
            }
            finally
            {
                after();
            }
        }

        /// <summary>
        /// Runs before, then the operation, and after once the operation has finished, whether it failed or not.
        /// </summary>
        public static async Task<T> ExecuteTryFinallyOperation<T>(Func<Task<T>> operation, Action before, Action after)
        {
            before();
            try
            {
                return await operation();
            }
            finally
            {
                after();
            }
        }

        /// <summary>
        /// Starts the operation up to the given number of times, until one run succeeds; the last failure is kept.
        /// </summary>
        public static async Task<T> Retry<T>(Func<Task<T>> operation, int attempts)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await operation();
                }
                catch (Exception) when (attempt < attempts)
                {
                }
            }
        }

        /// <summary>
        /// Blocks until the task finishes; false when it failed or was canceled.
        /// </summary>
        public static bool TryExecuteSync(Func<Task> operation)
        {
            try
            {
                operation().Wait();
                return true;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>
        /// Blocks until the task finishes; a cancellation is not an error, any other failure is thrown.
        /// </summary>
        public static void WaitIgnoreCanceledException(Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException exception) when (exception.Flatten().InnerExceptions.All(inner => inner is OperationCanceledException))
            {
            }
        }
    }
}
