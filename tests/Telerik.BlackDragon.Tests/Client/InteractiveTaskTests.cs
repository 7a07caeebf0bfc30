using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Collections;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    /// <summary>
    /// A task's subtasks as the package keeps them: each change to their list runs on the UI thread's context,
    /// which a change made on another thread waits for.
    /// </summary>
    [Collection("Process-wide state")]
    public class InteractiveTaskTests
    {
        [Fact]
        public void SubtasksCompletedOnThreeThreadsAtOnceAllLeaveTheTask()
        {
            var progressService = typeof(IProgressMonitor).Assembly.GetType("Telerik.BlackDragon.Client.Implementation.ProgressService", true);
            var task = ((IProgressMonitor)Activator.CreateInstance(progressService, true)).BeginTask("Deploying", true);
            var subtasks = new[] { "Android", "iOS", "Windows Phone" }.Select(platform => task.BeginSubtask("Deploying on " + platform)).ToArray();
            var ui = new HeldContext();
            SynchronizedObservableCollectionContext.DispatcherSynchronizationContext = ui;
            try
            {
                // The three completions are all waiting for the UI thread before it runs the first.
                var completions = subtasks.Select(subtask =>
                {
                    var completion = Task.Run(() => subtask.Dispose());
                    Assert.True(ui.Arrived.Wait(TimeSpan.FromSeconds(10)));
                    return completion;
                }).ToArray();
                ui.RunSent();
                Task.WaitAll(completions);
            }
            finally
            {
                SynchronizedObservableCollectionContext.DispatcherSynchronizationContext = null;
            }

            Assert.Empty(task.Subtasks);
        }

        /// <summary>
        /// The UI thread's context, whose thread is the test's own: what other threads send waits, in the order it
        /// came, until the test runs it.
        /// </summary>
        private sealed class HeldContext : SynchronizationContext
        {
            private readonly Thread thread = Thread.CurrentThread;

            private readonly ConcurrentQueue<Action> sent = new ConcurrentQueue<Action>();

            public SemaphoreSlim Arrived { get; } = new SemaphoreSlim(0);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == this.thread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    this.sent.Enqueue(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    this.Arrived.Release();
                    done.Wait();
                }
            }

            public void RunSent()
            {
                Action action;
                while (this.sent.TryDequeue(out action))
                {
                    action();
                }
            }
        }
    }
}
