using System;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using System.Windows;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Simulator.Bootstrapping
{
    /// <summary>
    /// The simulator program's lifetime: Start asks for a project when the command line named none,
    /// then opens the simulator window and starts the controllers; the program's exit raises Exiting
    /// and Exited.
    /// </summary>
    public class SimulatorApplicationService : IApplicationService
    {
        private readonly CompositionContainer container;
        private readonly ISimulatorShell shell;
        private readonly SimulatorConfiguration configuration;
        private readonly TaskCompletionSource<bool> loaded = new TaskCompletionSource<bool>();

        public SimulatorApplicationService(CompositionContainer container, ISimulatorShell shell, SimulatorConfiguration configuration)
        {
            this.container = container;
            this.shell = shell;
            this.configuration = configuration;
        }

        public event EventHandler Startup;

        public event EventHandler<ApplicationExitingEventArgs> Exiting;

        public event EventHandler<ApplicationExitedEventArgs> Exited;

        public Task EnsureLoaded()
        {
            return this.loaded.Task;
        }

        public async void Start()
        {
            if (Application.Current != null)
            {
                Application.Current.Exit += (sender, e) => this.Exit();
            }

            // A dismissed prompt leaves the shell to end the program.
            if (!this.configuration.HasValidStartupInfo() && !await this.shell.PromptForStartupInfoAsync(this.container))
            {
                return;
            }

            this.shell.Initialize(this.container);
            this.container.GetExportedValues<IController>();
            this.loaded.TrySetResult(true);
            this.RaiseStartup();
            this.shell.Run(this.container);
        }

        /// <summary>
        /// Exited is raised only when no Exiting handler cancels.
        /// </summary>
        public void Exit()
        {
            var exiting = this.Exiting;
            if (exiting != null)
            {
                var exitingEventArgs = new ApplicationExitingEventArgs();
                exiting(this, exitingEventArgs);
                if (exitingEventArgs.Cancel)
                {
                    return;
                }
            }

            var exited = this.Exited;
            if (exited != null)
            {
                exited(this, new ApplicationExitedEventArgs());
            }
        }

        private void RaiseStartup()
        {
            var handler = this.Startup;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
