namespace System.Threading.Tasks
{
    /// <summary>
    /// A completion source for a task without a result, and helpers that make already finished
    /// tasks.
    /// </summary>
    public class TaskCompletionSource
    {
        private readonly TaskCompletionSource<object> source = new TaskCompletionSource<object>();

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
            var source = new TaskCompletionSource<T>();
            source.SetResult(result);
            return source.Task;
        }

        public static Task<T> NewCanceled<T>()
        {
            var source = new TaskCompletionSource<T>();
            source.SetCanceled();
            return source.Task;
        }

        public void SetResult()
        {
            this.source.SetResult(null);
        }

        public bool TrySetResult()
        {
            return this.source.TrySetResult(null);
        }

        public void SetCanceled()
        {
            this.source.SetCanceled();
        }

        public bool TrySetCanceled()
        {
            return this.source.TrySetCanceled();
        }

        public void SetException(Exception exception)
        {
            this.source.SetException(exception);
        }

        public bool TrySetException(Exception exception)
        {
            return this.source.TrySetException(exception);
        }
    }
}
