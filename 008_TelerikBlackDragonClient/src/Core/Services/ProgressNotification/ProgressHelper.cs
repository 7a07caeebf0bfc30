using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Core.Services.ProgressNotification
{
    /// <summary>
    /// Opens progress entries for long transfers through the shared progress monitor.
    /// </summary>
    [Export]
    public class ProgressHelper
    {
        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        /// <summary>
        /// Starts a detailed task under the given name that reports a percentage from 0; disposing
        /// the returned descriptor ends it.
        /// </summary>
        public IInteractiveTaskDescriptor TrackProgress(string name)
        {
            return this.ProgressMonitor.BeginDeterminateTask(name, true);
        }
    }
}
