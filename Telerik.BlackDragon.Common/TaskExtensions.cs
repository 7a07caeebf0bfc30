using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// Awaiting a task off the caller's synchronization context. It stands in the global namespace, where every caller
/// finds it.
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    /// The code after the await runs on the default (thread pool) scheduler instead of the caller's context, such as
    /// the UI thread.
    /// </summary>
    public static ConfiguredTaskAwaitable OnDefaultScheduler(this Task task)
    {
        return task.ConfigureAwait(false);
    }

    /// <summary>
    /// The code after the await runs on the default (thread pool) scheduler instead of the caller's context, such as
    /// the UI thread.
    /// </summary>
    public static ConfiguredTaskAwaitable<T> OnDefaultScheduler<T>(this Task<T> task)
    {
        return task.ConfigureAwait(false);
    }

    /// <summary>
    /// When the task ends, the completion source ends the same way: with its result, its exceptions, or cancelled.
    /// </summary>
    public static void CopyResultToCompletionSource<T>(this Task<T> task, TaskCompletionSource<T> completionSource)
    {
        task.ContinueWith(
            finished =>
            {
                if (finished.IsFaulted)
                {
                    completionSource.TrySetException(finished.Exception.InnerExceptions);
                }
                else if (finished.IsCanceled)
                {
                    completionSource.TrySetCanceled();
                }
                else
                {
                    completionSource.TrySetResult(finished.Result);
                }
            },
            TaskContinuationOptions.ExecuteSynchronously);
    }
}
