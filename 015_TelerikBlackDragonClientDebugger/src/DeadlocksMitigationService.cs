/*
 * Wraps a JoinableTaskFactory so callers can run async work synchronously or move to the Visual
 * Studio main thread without deadlocking. The collection and the factory are both built on first
 * use, which defers reading ThreadHelper.JoinableTaskContext. Because the factory is created over
 * the collection, every task it starts joins that collection.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    //// https://github.com/Microsoft/VSSDK-Extensibility-Samples/tree/master/Helpers
    //// More info: https://github.com/Microsoft/vs-threading/blob/master/README.md#make-your-asyncpackage-compatible
    
    [Export(typeof(IDeadlocksMitigationService))]
    public class DeadlocksMitigationService : IDeadlocksMitigationService
    {
        private readonly Lazy<JoinableTaskCollection> joinableTaskCollectionLazy;
        private readonly Lazy<JoinableTaskFactory> joinableTaskFactoryLazy;

        public DeadlocksMitigationService()
        {
            this.joinableTaskCollectionLazy = new Lazy<JoinableTaskCollection>(() =>
            {
#pragma warning disable VSTHRD012 // JoinableTaskContext is lazy
                return new JoinableTaskCollection(ThreadHelper.JoinableTaskContext);
#pragma warning restore VSTHRD012 // JoinableTaskContext is lazy
            });

            // Reading the collection's Value here chains the two lazies, so the context is touched
            // only when the factory is first needed.
            this.joinableTaskFactoryLazy = new Lazy<JoinableTaskFactory>(() => new JoinableTaskFactory(this.joinableTaskCollectionLazy.Value));
        }

        public void Run(Func<Task> asyncMethod)
        {
#pragma warning disable VSTHRD102 // Implement internal logic asynchronously
            // Blocks the caller until the task from asyncMethod finishes; if the caller is on the
            // main thread, work the task sends back to it can still run instead of deadlocking.
            this.joinableTaskFactoryLazy.Value.Run(asyncMethod);
#pragma warning restore VSTHRD102 // Implement internal logic asynchronously
        }

        public async Task SwitchToMainThreadAsync()
        {
            await this.joinableTaskFactoryLazy.Value.SwitchToMainThreadAsync();
        }
    }
}
