/*
 * Adds helpers on top of IInteractiveTaskDescriptor: display text, subtasks that start at zero
 * progress, weighted subtasks whose progress is folded into the parent's, and an
 * IProgress<Percentage> view of a descriptor. In the weighted overload, each subtask report is
 * scaled and pushed back into the parent through its Report method.
 */
#region Usings

using System.ComponentModel;

#endregion Usings

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Provides extension methods for <see cref="IInteractiveTaskDescriptor"/>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class InteractiveTaskDescriptorExtensions
    {
        #region Methods
        /// <summary>
        /// Produces the display text of the descriptor
        /// </summary>
        public static string GetDisplayText(this IInteractiveTaskDescriptor descriptor)
        {
            // For an Identifier of "Build" this yields "Build...".
            return string.Format("{0}...", descriptor.Identifier);
        }

        /// <summary>
        /// Opens a subtask for the current descriptor that supports progress reporting.  
        /// </summary>
        public static IInteractiveTaskDescriptor BeginDeterminateSubtask(this IInteractiveTaskDescriptor descriptor, string identifier)
        {
            IInteractiveTaskDescriptor subtask = descriptor.BeginSubtask(identifier);
            // Reporting zero right away makes Progress non-null, which marks the subtask as one
            // that reports progress.
            subtask.Report(Percentage.MinValue);

            return subtask;
        }

        /// <summary>
        /// Opens a subtask for the current descriptor that supports progress reporting and has the specified weight in the progress summarization.  
        /// </summary>
        public static IInteractiveTaskDescriptor BeginSubtask(this IInteractiveTaskDescriptor descriptor, string identifier, double weight)
        {
            IInteractiveTaskDescriptor subtask = descriptor.BeginSubtask(identifier);
            // The parent's progress at the moment the subtask opens becomes a fixed base, and a
            // null Progress counts as 0.
            Percentage offset = descriptor.Progress.GetValueOrDefault();

            var handler = new System.EventHandler<System.EventArgs<Percentage>>(
                (o, e) => 
                { 
                    // For example, with the parent at 40, a weight of 0.5 and a subtask report of
                    // 60, the parent receives 40 + 60 * 0.5 = 70. The sum passes through the
                    // implicit double-to-Percentage conversion, so a result above 100.01 throws
                    // ArgumentOutOfRangeException.
                    descriptor.Report(offset.Value + (double)e.Value * weight); 
                });

            subtask.ProgressReported += handler;

            // The first callback detaches the forwarding handler, so once it runs, later subtask
            // reports no longer move the parent. The other two delegates attach that callback to
            // the subtask's Completed event and detach it again.
            Telerik.BlackDragon.Common.Helpers.EventHelper.HandleOnce(
                (o, e) => 
                { 
                    subtask.ProgressReported -= handler; 
                },
                (h) => 
                { 
                    subtask.Completed += h; 
                },
                (h) => 
                { 
                    subtask.Completed -= h; 
                });

            return subtask;
        }
        
        private class TaskDescriptorWrapper : System.IProgress<Percentage>
        {
            readonly IInteractiveTaskDescriptor owner;

            public TaskDescriptorWrapper(IInteractiveTaskDescriptor owner)
            {
                this.owner = owner;
            }

            public void Report(Percentage value)
            {
                this.owner.Report(value);
            }
        }

        /// <summary>
        /// Each call wraps the descriptor in a new adapter whose Report forwards straight to the
        /// descriptor's Report.
        /// </summary>
        public static System.IProgress<Percentage> AsIProgress(this IInteractiveTaskDescriptor descriptor)
        {
            return new TaskDescriptorWrapper(descriptor);
        }

        #endregion Methods
    }
}
