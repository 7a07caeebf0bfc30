namespace System.Threading.Tasks
{
    /// <summary>
    /// A completion source for a task without a result, and shortcuts for tasks that are already finished.
    /// </summary>
    public class TaskCompletionSource
    {
        private readonly TaskCompletionSource<object> source = new TaskCompletionSource<object>();

        /// <summary>
        /// A task that has already run to completion.
        /// </summary>
        public static Task CompletedTask
        {
            get { return New(); }
        }

        public Task Task
        {
            get { return this.source.Task; }
        }

        public static Task New()
        {
            return New<object>(null);
        }

        public static Task<T> New<T>(T result)
        {
            var completionSource = new TaskCompletionSource<T>();
            completionSource.SetResult(result);
            return completionSource.Task;
        }

        public static Task<T> NewCanceled<T>()
        {
            var completionSource = new TaskCompletionSource<T>();
            completionSource.SetCanceled();
            return completionSource.Task;
        }

        public void SetResult()
        {
            this.source.SetResult(null);
        }

        public bool TrySetResult()
        {
            return this.source.TrySetResult(null);
        }

        public void SetException(Exception exception)
        {
            this.source.SetException(exception);
        }

        public bool TrySetException(Exception exception)
        {
            return this.source.TrySetException(exception);
        }

        public void SetCanceled()
        {
            this.source.SetCanceled();
        }

        public bool TrySetCanceled()
        {
            return this.source.TrySetCanceled();
        }
    }
}
