/*
 * Implements the application lifetime for the package. Start logs the assembly version and the
 * configured server address, then raises Startup; Exit raises Exiting and then Exited unless a
 * handler cancels. EnsureLoaded returns an already completed task, so callers have nothing to wait
 * for.
 */
using System;
using System.Reflection;
using System.Windows;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.Ice.Client.Configuration;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.SelnoRex.Services
{
    [Export(typeof(IApplicationService))]
    class PackageLifetimeService : IApplicationService
    {
        public event EventHandler Startup;
        public event EventHandler<ApplicationExitingEventArgs> Exiting;
        public event EventHandler<ApplicationExitedEventArgs> Exited;

        [Import]
        public ILogger Logger { get; set; }

        public void Start()
        {
            var version = typeof(PackageLifetimeService).Assembly.GetName().Version;
            this.Logger.LogMessage(
                "AppBuilder for Visual Studio version {0}. AppBuilder server location {1}.", 
                version, 
                ConfigurationService.Current.GeneralSection.ServerAddress);
            this.RaiseStartup();
        }

        public void Exit()
        {
            this.Logger.LogMessage("AppBuilder for Visual Studio is shutting down...");
            // A cancelled Exiting skips Exited, although the shutdown message has already been
            // logged.
            if (this.RaiseExiting())
            {
                this.RaiseExited();
            }
        }

        public System.Threading.Tasks.Task EnsureLoaded()
        {
			return Telerik.BlackDragon.Common.Tasks.TaskHelpers.Completed();
        }

        private void RaiseStartup()
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call if the last handler unsubscribes.
            var handler = this.Startup;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private bool RaiseExiting()
        {
            var handler = this.Exiting;
            if (handler != null)
            {
                // All handlers share one args object, so Cancel holds the value left by the last
                // handler to run.
                var eventArgs = new ApplicationExitingEventArgs();
                handler(this, eventArgs);
                if (eventArgs.Cancel)
                {
                    return false;
                }
            }

            // With no Exiting subscribers, the exit goes ahead.
            return true;
        }

        private void RaiseExited()
        {
            var handler = this.Exited;
            if (handler != null)
            {
                var eventArgs = new ApplicationExitedEventArgs();
                handler(this, eventArgs);
            }
        }
    }
}
