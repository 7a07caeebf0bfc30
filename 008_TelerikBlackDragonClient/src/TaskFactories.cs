using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// SynchronizationContextFactory is built in the static initializer. A TaskScheduler must
    /// therefore already be registered with the service locator when this class is first used, or
    /// type initialization fails.
    /// </summary>
    public static class TaskFactories
    {
        /// <summary>
        /// Resolved anew on every access, but it is read only once, when the static fields
        /// initialize.
        /// </summary>
        private static TaskScheduler SynchronizationContextTaskScheduler
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TaskScheduler>();
            }
        }

        /// <summary>
        /// Gets a <see cref="TaskFactory"/> instance that offers an easy way to start an thread pool <see cref="Task"/>.
        /// </summary>
        public static readonly TaskFactory DefaultFactory = new TaskFactory(TaskScheduler.Default);

        /// <summary>
        /// Gets a <see cref="TaskFactory"/> instance that offers an easy way to start a <see cref="Task"/> on the current
        /// <see cref="System.Threading.SynchronizationContext"/>.
        /// </summary>
        public static readonly TaskFactory SynchronizationContextFactory =
            new TaskFactory(SynchronizationContextTaskScheduler);
    }

    /// <summary>
    /// Generic counterpart with only the thread-pool factory. There is one instance per TResult.
    /// </summary>
    public static class TaskFactories<TResult>
    {
        /// <summary>
        /// Gets a <see cref="TaskFactory{TResult}"/> instance that offers an easy way to start an thread pool <see cref="Task{TResult}"/>.
        /// </summary>
        public static readonly TaskFactory<TResult> DefaultFactory = new TaskFactory<TResult>(TaskScheduler.Default);
    }
}
