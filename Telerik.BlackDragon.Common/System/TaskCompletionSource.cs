namespace System.Threading.Tasks
{
    /// <summary>
    /// A completion source whose result nobody reads, and shortcuts for tasks that are already finished.
    /// </summary>
    public class TaskCompletionSource : TaskCompletionSource<object>
    {
        /// <summary>
        /// A task that has already run to completion.
        /// </summary>
        public static Task CompletedTask
        {
            get { return New(); }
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
            this.SetResult(null);
        }

        public bool TrySetResult()
        {
            return this.TrySetResult(null);
        }
    }
}
