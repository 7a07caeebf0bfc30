namespace Telerik.BlackDragon.Common.Tasks
{
    using System;
    using System.Threading.Tasks;

    public static class TaskCancellationExtensions
    {
        /// <summary>
        /// The task's result, or the default of T (null for a reference) when the task was canceled; any other
        /// failure is thrown.
        /// </summary>
        public static async Task<T> ExecuteIgnoreCanceledExceptionAsync<T>(this Task<T> task)
        {
            try
            {
                return await task;
            }
            catch (OperationCanceledException)
            {
                return default(T);
            }
        }
    }
}
