/*
 * Checks that the monitor passes progress to the client callback only for tasks the progress
 * provider knows, under the title the provider returns and with its weight. OneStep knows a single
 * identifier, and RecordingCallback writes each forwarded call as text, so each test compares the
 * whole sequence the client saw.
 */
using System.Threading;
using Telerik.BlackDragon.Common.VersionControl.Providers;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    public class ClientProgressMonitorTests
    {
        /// <summary>
        /// Knows only "remote:Counting objects", giving the title "Counting objects" and weight
        /// 0.1; any other identifier yields a null step and false.
        /// </summary>
        private class OneStep : IProgressProvider
        {
            public bool TryGetProgressStep(string taskIdentifier, out ProgressStep progressStep)
            {
                progressStep = taskIdentifier == "remote:Counting objects" ? new ProgressStep("Counting objects", 0.1) : null;
                return progressStep != null;
            }
        }

        [Fact]
        public void ForwardsOnlyTheKnownTasksUnderTheirClientTitle()
        {
            var callback = new RecordingCallback();
            var monitor = new ClientProgressMonitor(callback, new OneStep(), new CancellationTokenSource());

            // Expected trace: the begin, Update(4) and first EndTask are forwarded; the later
            // Update(1) and EndTask, and the whole unknown "Checking out files" task, reach the
            // callback not at all.
            monitor.BeginTask("remote:Counting objects", 10);
            monitor.Update(4);
            monitor.EndTask();
            monitor.Update(1);
            monitor.EndTask();
            monitor.BeginTask("Checking out files", 3);
            monitor.Update(3);
            monitor.EndTask();

            Assert.Equal(new[] { "begin Counting objects 10 0.1", "update 4", "end" }, callback.Calls);
        }

        [Fact]
        public void AnUnknownTaskStopsForwardingForTheTaskStillOpen()
        {
            var callback = new RecordingCallback();
            var monitor = new ClientProgressMonitor(callback, new OneStep(), new CancellationTokenSource());

            // The unknown task begins while the known one is still open; the assertion expects
            // that nothing after it is forwarded, not even an "end" for the known task.
            monitor.BeginTask("remote:Counting objects", 10);
            monitor.BeginTask("Checking out files", 3);
            monitor.Update(3);
            monitor.EndTask();

            Assert.Equal(new[] { "begin Counting objects 10 0.1" }, callback.Calls);
        }
    }
}
