using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides data for the 'tasks to be awaited' event in <see cref="IApplicationService"/>.
    /// </summary>
    public class TasksToBeAwaitedEventArgs : EventArgs
    {
        /// <summary>
        /// Subscribers append tasks during the event; the list is not synchronized, so additions
        /// are expected on the raising thread.
        /// </summary>
        private readonly IList<Task> tasksToBeAwaited;

        /// <summary>
        /// Determines whether the event subscribers have added any tasks to be awaited (via <see cref="AddAwaitTask"/>).
        /// </summary>
        public bool HasTasks
        {
            get { return tasksToBeAwaited.Count > 0; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TasksToBeAwaitedEventArgs"/> class.
        /// </summary>
        public TasksToBeAwaitedEventArgs()
        {
            this.tasksToBeAwaited = new List<Task>();
        }

        /// <summary>
        /// Adds a task that should be awaited.
        /// </summary>
        /// <param name="task">The task.</param>
        public void AddAwaitTask(Task task)
        {
            this.tasksToBeAwaited.Add(task);
        }

        /// <summary>
        /// Waits for any task that has been assigned to be awaited to finish. Can be given a maximum amount of milliseconds
        /// to wait.
        /// </summary>
        /// <returns>The task that will finish after all tasks have finished or a given timeout has expired, whichever comes first.</returns>
        public Task WaitAllAsync(int millisecondsTimeout = Timeout.Infinite)
        {
            // Task.WhenAll over an empty list completes at once, so with no added tasks the wait
            // ends immediately.
            var waitUntilAllAsync = Task.WhenAll(this.tasksToBeAwaited);
            // Timeout.Infinite is -1, which Task.Delay accepts as "never complete"; any other
            // negative value throws.
            var delayAsync = Task.Delay(millisecondsTimeout);
            // WhenAny never faults or cancels from the inner tasks, so failures of awaited tasks
            // are not surfaced here; the returned task only signals that waiting is over.
            return Task.WhenAny(waitUntilAllAsync, delayAsync);
        }
    }
}
