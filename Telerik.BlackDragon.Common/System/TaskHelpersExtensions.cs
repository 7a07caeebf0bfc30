namespace System.Threading.Tasks
{
    /// <summary>
    /// Continuations on tasks that keep the task's own outcome.
    /// </summary>
    public static class TaskHelpersExtensions
    {
        /// <summary>
        /// Runs the continuation once the task has finished in any way; the returned task then ends as the task did,
        /// or faults with what the continuation threw.
        /// </summary>
        public static Task Finally(this Task task, Action continuation, bool runSynchronously = false)
        {
            return task.ContinueWith(
                finished =>
                {
                    continuation();
                    return finished;
                },
                GetOptions(runSynchronously)).Unwrap();
        }

        /// <summary>
        /// Runs the continuation once the task has finished in any way; the returned task then ends as the task did,
        /// or faults with what the continuation threw.
        /// </summary>
        public static Task<T> Finally<T>(this Task<T> task, Action continuation, bool runSynchronously = false)
        {
            return task.ContinueWith(
                finished =>
                {
                    continuation();
                    return finished;
                },
                GetOptions(runSynchronously)).Unwrap();
        }

        /// <summary>
        /// A task that completes when the given one has finished, whether it failed or not; its failure is observed
        /// and dropped.
        /// </summary>
        public static Task IgnoreExceptions(this Task task)
        {
            return task.ContinueWith(finished => finished.Exception, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static TaskContinuationOptions GetOptions(bool runSynchronously)
        {
            return runSynchronously ? TaskContinuationOptions.ExecuteSynchronously : TaskContinuationOptions.None;
        }
    }
}
