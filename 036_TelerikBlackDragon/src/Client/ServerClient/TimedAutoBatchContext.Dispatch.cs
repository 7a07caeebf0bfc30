using System.Timers;

namespace Telerik.BlackDragon.Client.ServerClient
{
    internal partial class TimedAutoBatchContext
    {
        /// <summary>
        /// Runs 200 ms after the last request: the context is dropped from the service context
        /// first, so later requests open a new batch, then everything gathered is sent as one batch
        /// and the requests that arrived meanwhile are released.
        /// </summary>
        private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            var requests = this.GetRequests();
            this.RaiseDispatched();

            await this.SendRequestsInBatch(requests);

            this.CompleteBatch();
        }
    }
}
