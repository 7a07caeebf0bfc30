/*
 * Adapts NGit progress callbacks into calls on a client callback, forwarding only tasks that the
 * progress provider recognizes. BeginTask looks up the task name; on a match it opens a client
 * subtask with the step's display name, unit count and weight. Update and EndTask forward only
 * while that match is open. Cancellation is read from the token source given to the constructor.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    using System.Threading;

    using NGit;

    using Telerik.BlackDragon.Common.Data.ClientCallback;

    public class ClientProgressMonitor : ProgressMonitor
    {
        private readonly IClientCallback clientCallback;
        private readonly IProgressProvider progressProvider;
        private readonly CancellationTokenSource cancellationSource;

        /// <summary>
        /// Set by BeginTask when the task maps to a known step and cleared by EndTask; while false,
        /// Update and EndTask send nothing, so unknown tasks reach the client not at all.
        /// </summary>
        private bool progressPending;

        public ClientProgressMonitor(IClientCallback clientCallback, IProgressProvider progressProvider, CancellationTokenSource cancellationSource)
        {
            this.clientCallback = clientCallback;
            this.progressProvider = progressProvider;
            this.cancellationSource = cancellationSource;
        }

        /// <summary>
        /// The overall task count is not used; progress is reported per subtask, with weights taken
        /// from the provider.
        /// </summary>
        public override void Start(int overallTasksCount)
        {
        }

        public override void BeginTask(string taskIdentifier, int overallUnitsCount)
        {
            ProgressStep progressStep;

            progressPending = this.progressProvider.TryGetProgressStep(taskIdentifier, out progressStep);
            if (progressPending)
            {
                // The step's name is sent, not the raw NGit task name, so "remote:Counting
                // objects" reaches the client as "Counting objects".
                this.clientCallback.BeginSubtask(progressStep.TaskIdentifier, overallUnitsCount, progressStep.ProgressWeight);
            }
        }

        public override void Update(int completedUnitsCount)
        {
            if (this.progressPending)
            {
                this.clientCallback.UpdateProgress(completedUnitsCount);
            }
        }

        public override void EndTask()
        {
            if (this.progressPending)
            {
                this.clientCallback.EndSubtask();
                // Clearing the flag keeps a repeated EndTask from ending the same client subtask
                // twice.
                this.progressPending = false;
            }
        }

        /// <summary>
        /// Cancelling the shared token source makes this return true; no client call is made here.
        /// </summary>
        public override bool IsCancelled()
        {
            return this.cancellationSource.IsCancellationRequested;
        }
    }
}
