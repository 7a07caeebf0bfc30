namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs the simulator program with the configuration as its command-line arguments; a new run
    /// closes the simulator that is running.
    /// </summary>
    [Export(typeof(ISimulatorService))]
    public class SimulatorService : ISimulatorService
    {
        private readonly object syncRoot = new object();
        private Process simulatorProcess;

        /// <inheritdoc/>
        public event EventHandler SimulatorExited;

        /// <inheritdoc/>
        public bool IsSimulatorRunning
        {
            get
            {
                var process = this.simulatorProcess;
                return process != null && !process.HasExited;
            }
        }

        /// <inheritdoc/>
        public int? RunningSimulatorProcessId
        {
            get { return this.IsSimulatorRunning ? this.simulatorProcess.Id : null; }
        }

        /// <inheritdoc/>
        public Task RunSimulatorAsync(SimulatorConfiguration configuration)
        {
            return Task.Run(() =>
            {
                this.ShutdownSimulator();

                var folder = configuration.AssemblyPaths ?? Path.GetDirectoryName(typeof(SimulatorService).Assembly.Location);
                var startInfo = new ProcessStartInfo(Path.Combine(folder, CoreConstants.SimulatorProcessFileName), GetArguments(configuration))
                {
                    UseShellExecute = false,
                    WorkingDirectory = folder
                };

                var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
                process.Exited += this.OnProcessExited;
                lock (this.syncRoot)
                {
                    this.simulatorProcess = process;
                }

                process.Start();
            });
        }

        /// <inheritdoc/>
        public void ShutdownSimulator()
        {
            Process process;
            lock (this.syncRoot)
            {
                process = this.simulatorProcess;
            }

            if (process == null || process.HasExited)
            {
                return;
            }

            if (!process.CloseMainWindow() || !process.WaitForExit(5000))
            {
                process.Kill();
            }
        }

        internal static string GetArguments(SimulatorConfiguration configuration)
        {
            var arguments = new List<string>();
            Add(arguments, "basePath", configuration.BasePath);
            Add(arguments, "baseUrl", configuration.BaseUrl);
            Add(arguments, "indexFileName", configuration.IndexFileName);
            Add(arguments, "configuration", configuration.Configuration);
            Add(arguments, "framework", configuration.Framework);
            Add(arguments, "frameworkVersion", configuration.FrameworkVersion == null ? null : configuration.FrameworkVersion.ToString());
            Add(arguments, "applicationIdentifier", configuration.ApplicationIdentifier);
            Add(arguments, "applicationVersion", configuration.ApplicationVersion);
            Add(arguments, "analyticsAccountCode", configuration.AnalyticsAccountCode);
            Add(arguments, "corePluginsPath", configuration.CorePluginsPath);
            Add(arguments, "orientations", configuration.Orientations.ToString().Replace(", ", ";"));
            Add(arguments, "supportedPlatforms", Join(configuration.SupportedPlatforms));
            Add(arguments, "plugins", Join(configuration.Plugins));
            Add(arguments, "assemblyPaths", configuration.AssemblyPaths);
            Add(arguments, "statusBar", configuration.StatusBarStyle.ToString());

            // The simulator keeps its cache beside the package's, in "<cache folder>-sim".
            Add(arguments, "cacheFolder", PackageCacheHelper.CacheFolderName);
            if (configuration.IsFeatureTrackingEnabled)
            {
                arguments.Add("--featureTracking");
            }

            if (configuration.IsExceptionTrackingEnabled)
            {
                arguments.Add("--exceptionTracking");
            }

            return string.Join(" ", arguments);
        }

        private static string Join<T>(IEnumerable<T> values)
        {
            return values == null ? null : string.Join(";", values.Select(value => value.ToString()));
        }

        private static void Add(List<string> arguments, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // A trailing backslash would escape the closing quote.
                arguments.Add(string.Format("--{0} \"{1}\"", name, value.TrimEnd('\\')));
            }
        }

        private void OnProcessExited(object sender, EventArgs e)
        {
            lock (this.syncRoot)
            {
                if (this.simulatorProcess == sender)
                {
                    this.simulatorProcess = null;
                }
            }

            var handler = this.SimulatorExited;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
