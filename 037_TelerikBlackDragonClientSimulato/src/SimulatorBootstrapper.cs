using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Exposes functionality that extracts all required assets and content in order to bootstrap the simulator.
    /// </summary>
    [Export]
    public class SimulatorBootstrapper
    {
        [Import]
        public IWebBrowserBootstrapper WebBrowserBootstrapper { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        private bool isBootstrapped;
        /// <summary>
        /// Lazy runs BootstrapAsync once and every caller shares the same task. If the task faults,
        /// the faulted task is kept and returned again.
        /// </summary>
        private readonly Lazy<Task> boostrapTask;

        public bool IsBootstrapped
        {
            get
            {
                return this.isBootstrapped;
            }
            private set
            {
                this.isBootstrapped = value;
            }
        }

        public SimulatorBootstrapper()
        {
            this.boostrapTask = new Lazy<Task>(this.BootstrapAsync);
        }

        /// <summary>
        /// Loads the simulator core assets and resources if they are missing.
        /// </summary>
        /// <returns>The task representing the asynchronous operation.</returns>
        public Task BootstrapSimulatorIfNeededAsync()
        {
            return this.boostrapTask.Value;
        }

        private async Task BootstrapAsync()
        {
            // The browser assemblies are loaded before the content is extracted, and the steps run
            // in sequence rather than in parallel.
            await this.WebBrowserBootstrapper.LoadWebBrowserAssembliesIfNeededAsync();
            await this.ExtractSimulatorAsync();
        }

        private async Task ExtractSimulatorAsync()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            await assembly.ExtractResourcesAsync(WebBrowserResourcesHelper.DeploymentDirectory, "Content", this.FileSystemHelper);
            // Set only after extraction finishes without throwing. A failed run leaves it false.
            this.IsBootstrapped = true;
        }
    }
}
