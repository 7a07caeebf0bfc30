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
        task.ContinueWith(finished => completionSource.TrySetFromTask(finished), TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>
    /// Completes the source the way the finished task completed: with its result, its errors, or cancelled.
    /// </summary>
    public static bool TrySetFromTask<TResult>(this TaskCompletionSource<TResult> completionSource, Task<TResult> task)
    {
        switch (task.Status)
        {
            case TaskStatus.RanToCompletion:
                return completionSource.TrySetResult(task.Result);
            case TaskStatus.Faulted:
                return completionSource.TrySetException(task.Exception.InnerExceptions);
            case TaskStatus.Canceled:
                return completionSource.TrySetCanceled();
            default:
                throw new System.InvalidOperationException("The task has not finished.");
        }
    }
}
