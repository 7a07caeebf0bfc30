/*
 * Tracks one unit of interactive work, where callers report progress, open nested subtasks and
 * request cancellation, and the descriptor raises an event for each. Every subtask is built on its
 * parent's CancellationTokenSource, so the whole tree of descriptors shares one token. Cancelling
 * that source, or disposing a descriptor, raises Completed. A parent listens for its subtasks'
 * Completed events to drop them from Subtasks, so the list holds subtasks that have not yet
 * completed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Implementation
{
    /// <summary>
    /// Provides a way to track the progress of a resource-intensive operation represented by an instance of <see cref="IBackgroundTask"/>.
    /// </summary>
    internal class InteractiveTaskDescriptor : IInteractiveTaskDescriptor, IIdentifiable, IDisposable
    {
        #region Fields

        /// <summary>
        /// Shared with every subtask created through BeginSubtask, so cancelling at any level
        /// cancels all of them.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private string identifier;
        /// <summary>
        /// Stays null until the first Report call, and only Report changes it.
        /// </summary>
        private Percentage? progress;
        private IList<IInteractiveTaskDescriptor> subtasks;
        private bool isDetailed;

        #endregion Fields

        #region Constructors

        public InteractiveTaskDescriptor(string identifier)
            : this(identifier, true)
        { }

        public InteractiveTaskDescriptor(string identifier, bool isDetailed)
            : this(identifier, isDetailed, new CancellationTokenSource())
        { }

        private InteractiveTaskDescriptor(string identifier, bool isDetailed, CancellationTokenSource cancellationTokenSource)
        {
            this.isDetailed = isDetailed;
            this.subtasks = new SynchronizedObservableCollection<IInteractiveTaskDescriptor>();
            this.identifier = identifier;
            this.cancellationTokenSource = cancellationTokenSource;
            // Registering Complete makes cancellation of the shared source raise Completed on this
            // descriptor and on every other descriptor registered against the same token.
            this.cancellationTokenSource.Token.Register(this.Complete);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets whether the task is long-running
        /// </summary>
        public bool IsDetailed
        {
            get { return isDetailed; }
        }

        /// <summary>
        /// Gets the token of the associated cancellation source
        /// </summary>
        public CancellationToken CancellationToken
        {
            get { return cancellationTokenSource.Token; }
        }

        public string Identifier
        {
            get { return identifier; }
        }

        /// <summary>
        /// Gets the progress (measured in percentages) of completion of the associated task or <c>null</c> if
        /// progress monitoring has not started yet or the task is unable to report progress.
        /// </summary>
        public Percentage? Progress
        {
            get { return progress; }
        }

        public IEnumerable<IInteractiveTaskDescriptor> Subtasks
        {
            get { return subtasks; }
        }

        #endregion

        #region Events

        public event EventHandler Completed;
        public event EventHandler<EventArgs<Percentage>> ProgressReported;
        public event EventHandler<EventArgs<IInteractiveTaskDescriptor>> SubtaskStarted;

        #endregion

        #region Methods

        public IInteractiveTaskDescriptor BeginSubtask(string subtaskName)
        {
            // Subtasks are always created with isDetailed set to true, whatever the parent's
            // setting, and they reuse the parent's cancellation source.
            var subtask = new InteractiveTaskDescriptor(subtaskName, true, cancellationTokenSource);
            subtasks.Add(subtask);
            // The subtask is added before SubtaskStarted fires, so handlers already see it in
            // Subtasks. This subscription lets the parent remove it once it completes.
            subtask.Completed += SubtaskCompleted;
            RaiseSubtaskStarted(subtask);

            return subtask;
        }

        public void Cancel()
        {
            // Because the source is shared, this also cancels the parent and all sibling subtasks,
            // and each of them raises Completed.
            cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            // Disposing only raises Completed and does not cancel the shared token, so the parent
            // and siblings keep running.
            Complete();
        }

        public void Report(Percentage value)
        {
            // The value is stored before the event fires, so handlers that read Progress see the
            // new value.
            progress = value;
            RaiseProgressReported(value);
        }

        private void Complete()
        {
            RaiseCompleted();
        }

        private void RaiseCompleted()
        {
            // Copying the delegate into a local keeps the null check and the call on the same
            // invocation list, even if a handler is removed in between.
            var handler = Completed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseProgressReported(Percentage value)
        {
            var handler = ProgressReported;
            if (handler != null)
            {
                handler(this, new EventArgs<Percentage>(value));
            }
        }

        void RaiseSubtaskStarted(IInteractiveTaskDescriptor value)
        {
            var handler = SubtaskStarted;
            if (handler != null)
            {
                handler(this, new EventArgs<IInteractiveTaskDescriptor>(value));
            }
        }
        
        private void SubtaskCompleted(object sender, EventArgs e)
        {
            var subtask = (IInteractiveTaskDescriptor)sender;
            // Unsubscribing first stops a later Completed from the same subtask, for example
            // Dispose after cancellation, from reaching this handler again.
            subtask.Completed -= SubtaskCompleted;
            subtasks.Remove(subtask);
        }

        #endregion Methods
    }
}
