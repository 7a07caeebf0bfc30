using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Core
{
    /// <summary>
    /// Extension methods for <see cref="Task"/> and <see cref="Task{TResult}"/>.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TaskExtensions
    {
        /// <summary>
        /// Continuation with the delegate executed synchronously as part of the transition of the Task into its final state.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueSynchronouslyWith(this Task task, Action<Task> continuationAction)
        {
            // ExecuteSynchronously runs the delegate on the thread that completes the antecedent,
            // so it must stay short and non-blocking, or it holds up that thread and any other
            // continuations queued behind it.
            return task.ContinueWith(continuationAction, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Continuation with the delegate executed synchronously as part of the transition of the Task into its final state.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueSynchronouslyWith<TResult>(this Task<TResult> task, Action<Task<TResult>> continuationAction)
        {
            return task.ContinueWith(continuationAction, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Continuation with the delegate executed synchronously as part of the transition of the Task into its final state.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <typeparam name="TNewResult">The type of the new tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationFunction">The continuation function.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TNewResult> ContinueSynchronouslyWith<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuationFunction)
        {
            // The continuation runs whatever the antecedent's outcome; the function has to check
            // for faulted or canceled tasks itself, because reading Result on a faulted task
            // rethrows as AggregateException.
            return task.ContinueWith(continuationFunction, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Continuation with the delegate executed synchronously as part of the transition of the Task into its final state.
        /// </summary>
        /// <typeparam name="TNewResult">The type of the new tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationFunction">The continuation function.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TNewResult> ContinueSynchronouslyWith<TNewResult>(this Task task, Func<Task, TNewResult> continuationFunction)
        {
            return task.ContinueWith(continuationFunction, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueOnSynchronizationContextWith(this Task task, Action<Task> continuationAction)
        {
            // The scheduler is looked up in the service locator on every call instead of being
            // captured from the caller, so the continuation lands on whatever scheduler is
            // registered there, whichever thread calls this.
            return task.ContinueWith(continuationAction, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueOnSynchronizationContextWith(this Task task, Action<Task> continuationAction, CancellationToken cancellationToken)
        {
            // If the token is canceled before the antecedent finishes, the continuation is
            // canceled and the delegate never runs; with TaskContinuationOptions.None it otherwise
            // runs on success, fault and cancellation alike.
            return task.ContinueWith(continuationAction, cancellationToken, TaskContinuationOptions.None, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TResult> ContinueOnSynchronizationContextWith<TResult>(this Task task, Func<Task, TResult> continuationAction)
        {
            return task.ContinueWith(continuationAction, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TResult> ContinueOnSynchronizationContextWith<TResult>(this Task task, Func<Task, TResult> continuationAction, CancellationToken cancellationToken)
        {
            return task.ContinueWith(continuationAction, cancellationToken, TaskContinuationOptions.None, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueOnSynchronizationContextWith<TResult>(this Task<TResult> task, Action<Task<TResult>> continuationAction)
        {
            return task.ContinueWith(continuationAction, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueOnSynchronizationContextWith<TResult>(this Task<TResult> task, Action<Task<TResult>> continuationAction, CancellationToken cancellationToken)
        {
            return task.ContinueWith(continuationAction, cancellationToken, TaskContinuationOptions.None, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <typeparam name="TNewResult">The type of the new tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationFunction">The continuation function.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TNewResult> ContinueOnSynchronizationContextWith<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuationFunction)
        {
            return task.ContinueWith(continuationFunction, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation with the delegate executed on the current <see cref="SynchronizationContext"/>
        /// that created the specified task, like Task.ContinueWith but with explicit TaskScheduler.FromCurrentSynchronizationContext().
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <typeparam name="TNewResult">The type of the new tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationFunction">The continuation function.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TNewResult> ContinueOnSynchronizationContextWith<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuationFunction, CancellationToken cancellationToken)
        {
            return task.ContinueWith(continuationFunction, cancellationToken, TaskContinuationOptions.None, SynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// Continuation on the default task scheduler.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueOnDefaultSchedulerWith(this Task task, Action<Task> continuationAction)
        {
            // TaskScheduler.Default is the thread pool, so the delegate never inherits an ambient
            // scheduler such as the one registered for the synchronization context.
            return task.ContinueWith(continuationAction, TaskScheduler.Default);
        }

        /// <summary>
        /// Continuation on the default task scheduler.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TResult> ContinueOnDefaultSchedulerWith<TResult>(this Task task, Func<Task, TResult> continuationAction)
        {
            return task.ContinueWith(continuationAction, TaskScheduler.Default);
        }

        /// <summary>
        /// Continuation on the default task scheduler.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationAction">The continuation action.</param>
        /// <returns>The continuation task.</returns>
        public static Task ContinueOnDefaultSchedulerWith<TResult>(this Task<TResult> task, Action<Task<TResult>> continuationAction)
        {
            return task.ContinueWith(continuationAction, TaskScheduler.Default);
        }

        /// <summary>
        /// Continuation on the default task scheduler.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <typeparam name="TNewResult">The type of the new tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationFunction">The continuation function.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TNewResult> ContinueOnDefaultSchedulerWith<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuationFunction)
        {
            return task.ContinueWith(continuationFunction, TaskScheduler.Default);
        }

        /// <summary>
        /// Continuation on the default task scheduler.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <typeparam name="TNewResult">The type of the new tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="continuationFunction">The continuation function.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The continuation task.</returns>
        public static Task<TNewResult> ContinueOnDefaultSchedulerWith<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuationFunction, CancellationToken cancellationToken)
        {
            return task.ContinueWith(continuationFunction, cancellationToken, TaskContinuationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Propagates the exceptions of a faulted task in the current context by blocking the current thread.
        /// </summary>
        /// <param name="task">The task to propagate.</param>
        /// <exception cref="InvalidOperationException">Thrown if the task has not completed.</exception>
        public static void PropagateExceptions(this Task task)
        {
            // Only a finished task is accepted, so the Wait below can never block waiting for
            // completion; it only rethrows.
            if (!task.IsCompleted)
            {
                throw new InvalidOperationException("The task has not completed.");
            }

            if (task.IsFaulted)
            {
                // Wait on a faulted task throws an AggregateException that wraps the task's
                // exceptions; successful and canceled tasks return without throwing.
                task.Wait();
            }
        }

        /// <summary>
        /// Times out the specified task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="millisecondsTimeout">The number of milliseconds before timing out.</param>
        /// <returns>The execution of the current method.</returns>
        public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
        {
            // The delay is never canceled, so its timer runs on after the task wins. On timeout
            // the original task is not canceled either and keeps running unobserved. A timeout of
            // -1 (Timeout.Infinite) waits forever, and any other negative value makes Task.Delay
            // throw ArgumentOutOfRangeException.
            if (task == await Task.WhenAny(task, Task.Delay(millisecondsTimeout)).ConfigureAwait(false))
                await task.ConfigureAwait(false);
            else
                throw new TimeoutException();
        }

        /// <summary>
        /// Times out the specified task.
        /// </summary>
        /// <typeparam name="TResult">The type of the tasked result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="millisecondsTimeout">The number of milliseconds before timing out.</param>
        /// <returns>The execution of the current method.</returns>
        public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, int millisecondsTimeout)
        {
            // Awaiting the already-finished task either returns its result or rethrows its first
            // exception unwrapped, not as an AggregateException.
            if (task == await Task.WhenAny(task, Task.Delay(millisecondsTimeout)).ConfigureAwait(false))
                return await task.ConfigureAwait(false);
            throw new TimeoutException();
        }

        /// <summary>
        /// Logs any exceptions that might occur while executing the given task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="logger">The logger used to log.</param>
        /// <param name="category">The category of the message.</param>
        /// <param name="priority">The priority of the message.</param>
        /// <typeparam name="T">The type of the task.</typeparam>
        /// <returns>If the task has failed an exception will be logged, otherwise nothing will be performed.</returns>
        public static T LogExceptions<T>(this T task, ILogger logger, Category category = Category.Exception, Priority priority = Priority.High)
            where T : Task
        {
            // The continuation is discarded, and OnlyOnFaulted cancels it for tasks that succeed
            // or are canceled, so it never logs those. Reading t.Exception also marks the fault as
            // observed. The same task is returned so calls can be chained.
            task.ContinueWith(t => logger.Log(t.Exception.ToString(), category, priority), TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }

        /// <summary>
        /// Sets the task completion source result.
        /// </summary>
        /// <typeparam name="T">The type of the generic tasks.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="taskCompletionSource">The task completion source.</param>
        /// <returns>Thefunction.</returns>
        public static async Task SetTaskCompletionSourceResult<T>(this Task<T> task, TaskCompletionSource<T> taskCompletionSource)
        {
            try
            {
                T result = await task.ConfigureAwait(false);
                // SetResult and SetException throw if the source has already been completed
                // elsewhere. A SetResult failure is caught below and leads to a SetException call
                // that throws as well, so this method's task faults.
                taskCompletionSource.SetResult(result);
            }
            catch (Exception e)
            {
                // A canceled task surfaces here as TaskCanceledException, so the source ends
                // faulted, not canceled.
                taskCompletionSource.SetException(e);
            }
        }

        /// <summary>
        /// Gets the synchronization context task scheduler.
        /// </summary>
        private static TaskScheduler SynchronizationContextTaskScheduler
        {
            get
            {
                // This resolves through ServiceLocator.Current on every access; a TaskScheduler
                // must be registered before any ContinueOnSynchronizationContextWith overload is
                // called.
                return ServiceLocator.Current.GetInstance<TaskScheduler>();
            }
        }

        /// <summary>
        /// Checks if a task has completed sucessfully.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <returns><c>true</c> if the task has completed sucessfully; otherwise, <c>false</c>.</returns>
        public static bool HasCompletedSuccessfully(this Task task)
        {
            // Equivalent to RanToCompletion; a task still running returns false.
            return task.IsCompleted && !task.IsFaulted && !task.IsCanceled;
        }

        /// <summary>
        /// Loads the exception on <see cref="Task.IsFaulted"/>, so that unhandled exception does not close the application.
        /// </summary>
        /// <param name="t">The task.</param>
        /// <typeparam name="T">The type of the task.</typeparam>
        private static void LoadException<T>(Task t) where T : Task
        {
            // Reading Exception marks a faulted task's exception as observed.
            var exception = t.Exception;
        }
    }
}
