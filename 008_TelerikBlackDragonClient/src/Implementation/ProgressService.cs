using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.BlackDragon.Client.Implementation {
    /// <summary>
    /// Service used for displaying progress messages to the user.
    /// </summary>
    [Export(typeof(IProgressMonitor))]
    [Export(typeof(IProgressService))]
    internal class ProgressService : IProgressService, IProgressMonitor {
        /// <summary>
        /// Raised when a task completes.
        /// </summary>
        public event EventHandler<EventArgs<IInteractiveTaskDescriptor>> InteractiveTaskPopped;

        /// <summary>
        /// Raised when a new task is started.
        /// </summary>
        public event EventHandler<EventArgs<IInteractiveTaskDescriptor>> InteractiveTaskPushed;

        /// <summary>
        /// Creates a new task and message instance for displaying to the user. 
        /// </summary>
        /// <param name="identifier">The identifier for localizing the message, description or hints for this particular message.</param>
        /// <param name="isDetailed">Determines whether this is a detailed message.</param>
        /// <returns>Instance of <see cref="IInteractiveTaskDescriptor"/> allowing to add further information to the message.</returns>
        public IInteractiveTaskDescriptor BeginTask(string identifier, bool isDetailed) {
            var descriptor = new InteractiveTaskDescriptor(identifier, isDetailed);

            return BeginTaskCore(descriptor);
        }

        /// <summary>
        /// The descriptor is subscribed before Pushed is raised, so a handler that completes it at
        /// once still causes a Popped event.
        /// </summary>
        private IInteractiveTaskDescriptor BeginTaskCore(InteractiveTaskDescriptor descriptor) {
            descriptor.Completed += this.OnDescriptorCompleted;

            RaiseInteractiveTaskPushed(descriptor);
            return descriptor;
        }

        private void OnDescriptorCompleted(object sender, EventArgs e) {
            var descriptor = (InteractiveTaskDescriptor) sender;
            // Unsubscribing keeps this service from holding completed descriptors and prevents a
            // second Popped if Completed fires again.
            descriptor.Completed -= this.OnDescriptorCompleted;
            RaiseInteractiveTaskPopped(descriptor);
        }

        private void RaiseInteractiveTaskPopped(IInteractiveTaskDescriptor taskDescriptor) {
            // Copying to a local avoids a race where the last subscriber detaches between the null
            // check and the call.
            var raisePoppedEvent = InteractiveTaskPopped;
            if (raisePoppedEvent != null) {
                raisePoppedEvent(this, new EventArgs<IInteractiveTaskDescriptor>(taskDescriptor));
            }
        }

        private void RaiseInteractiveTaskPushed(IInteractiveTaskDescriptor taskDescriptor) {
            // Same local copy as for Popped, guarding against concurrent unsubscription.
            var raisePushedEvent = InteractiveTaskPushed;
            if (raisePushedEvent != null) {
                raisePushedEvent(this, new EventArgs<IInteractiveTaskDescriptor>(taskDescriptor));
            }
        }
    }
}
