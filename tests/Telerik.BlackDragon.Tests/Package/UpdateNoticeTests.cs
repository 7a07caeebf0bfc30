using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Controllers;
using Telerik.BlackDragon.Client.Services;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// An update check whose answer the test gives.
    /// </summary>
    internal class UpdateCheck : IUpdateService
    {
        public bool UpdateAvailable { get; set; }

        public event EventHandler CheckForUpdatesCompleted { add { } remove { } }

        public UpdateCheckStatus UpdateCheckStatus => this.UpdateAvailable ? UpdateCheckStatus.UpdatesAvailable : UpdateCheckStatus.UpToDate;

        public Task DownloadVsixAndPromptToInstallAsync() => Task.FromResult(0);

        public Task<bool> CheckForUpdatesAsync() => Task.FromResult(this.UpdateAvailable);
    }

    /// <summary>
    /// Check for Updates (321) pushes its notice through the notification service to the package's message box.
    /// </summary>
    public class UpdateNoticeTests
    {
        /// <summary>
        /// Keeps what is posted for the test to run; a fault of an async void handler arrives here as an
        /// ExceptionDispatchInfo.
        /// </summary>
        private class PostedWork : SynchronizationContext
        {
            public BlockingCollection<Tuple<SendOrPostCallback, object>> Posted { get; } = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) => this.Posted.Add(Tuple.Create(d, state));

            public Tuple<SendOrPostCallback, object> Next()
            {
                Assert.True(this.Posted.TryTake(out var work, TimeSpan.FromSeconds(20)));
                return work;
            }
        }

        [Fact]
        public void AnAvailableUpdateIsOfferedInTheMessageBox()
        {
            var package = typeof(MenuCommandBase).Assembly;
            var catalog = new TypeCatalog(
                package.GetType("Telerik.BlackDragon.Client.Commands.CheckForUpdatesCommand", true),
                typeof(NotificationMessageHandler),
                typeof(MessageDisplayService),
                typeof(IMessageDisplayService).Assembly.GetType("Telerik.BlackDragon.Client.Shell.Services.NotificationService", true));
            var context = new PostedWork();

            // The package's message box, made and given its context by hand: composing it would load WPF, whose
            // types its dialog code names.
            var messageBoxType = package.GetType("Telerik.BlackDragon.Client.Services.MessageBoxHelper", true);
            var messageBox = (IMessageBoxHelper)Activator.CreateInstance(messageBoxType, true);
            messageBoxType.GetProperty("SynchronizationContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(messageBox, context);
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue<IUpdateService>(new UpdateCheck { UpdateAvailable = true });
                container.ComposeExportedValue<IMessageBoxHelper>(messageBox);
                container.ComposeExportedValue<SynchronizationContext>(context);

                container.GetExportedValues<MenuCommandBase>().Single().Execute();
                var handle = context.Next();
                var previous = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(context);
                try
                {
                    handle.Item1(handle.Item2);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(previous);
                }

                // Next is the box being shown, unless the handler failed.
                (context.Next().Item2 as ExceptionDispatchInfo)?.Throw();
            }
        }
    }
}
