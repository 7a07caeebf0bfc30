#region Usings


#endregion Usings

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Provides extension methods for <see cref="IProgressMonitor"/>
    /// </summary>
    public static class ProgressMonitorExtensions
    {
        #region Methods

        /// <summary>
        /// Opens a task monitoring context for the specified operation identifier.  
        /// </summary>
        public static IInteractiveTaskDescriptor BeginTask(this IProgressMonitor progressMonitor, string identifier)
        {
            // Not detailed and not determinate: Progress stays null until something reports.
            return progressMonitor.BeginTask(identifier, false);
        }

        /// <summary>
        /// Opens a progress monitoring context for the specified operation identifier, that supports progress reporting.  
        /// </summary>
        public static IInteractiveTaskDescriptor BeginDeterminateTask(this IProgressMonitor progressMonitor, string identifier)
        {
            // Defaults to a task that is not detailed.
            return BeginDeterminateTask(progressMonitor, identifier, false);
        }

        /// <summary>
        /// Opens a progress monitoring context for the specified operation identifier, 
        /// that supports progress reporting and gives a hint for whether the operation is long-running or not.  
        /// </summary>
        public static IInteractiveTaskDescriptor BeginDeterminateTask(this IProgressMonitor progressMonitor, string identifier, bool isDetailed)
        {
            IInteractiveTaskDescriptor taskDescriptor = progressMonitor.BeginTask(identifier, isDetailed);
            // Reporting 0 right away separates a determinate task from one whose Progress is still
            // null.
            taskDescriptor.Report(Percentage.MinValue);

            return taskDescriptor;
        }

        #endregion Methods
    }
}
