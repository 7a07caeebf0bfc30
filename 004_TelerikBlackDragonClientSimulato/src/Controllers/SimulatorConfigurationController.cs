/*
 * Applies a new simulator configuration that arrives as JSON on the IceSimulatorConfig channel. It
 * compares the incoming plugins and supported platforms with the current configuration, applies
 * the new values, and refreshes only the parts that changed. It then reloads the simulator and
 * restarts the file watcher for local projects.
 */
namespace Telerik.BlackDragon.Client.Simulator.Controllers
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Newtonsoft.Json;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Simulator.Converters;
    using Telerik.BlackDragon.Client.Simulator.Helpers;
    using Telerik.BlackDragon.Client.Simulator.Services;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;

    public class SimulatorConfigurationController : MessageObservingControllerBase
    {
        [Import]
        public SimulatorViewModel SimulatorViewModel { get; set; }

        [Import]
        public SimulatorConfiguration SimulatorConfiguration { get; set; }

        [Import]
        public ISimulatorPluginsService SimulatorPluginsService { get; set; }

        [Import]
        public IDirectoryWatcher Watcher { get; set; }

        [Import]
        public SimulatorDialogViewModel SimulatorDialogViewModel { get; set; }

        protected override void OnMessageReceived(CommunicationMessage e)
        {
            // The version converter is passed so that version values in the JSON can be read back.
            var newConfiguration = JsonConvert.DeserializeObject<SimulatorConfiguration>(e.Message, new VersionConverter());

            var newPlugins = newConfiguration.Plugins;
            // Plugin names compare case-insensitively: an old list of A and b against a new list
            // of a and B gives counts of 2 and 2, and every new name is found, so nothing counts
            // as changed.
            var oldPlugins = new HashSet<string>(this.SimulatorConfiguration.Plugins, System.StringComparer.OrdinalIgnoreCase);
            var pluginsChanged = newPlugins.Count() != oldPlugins.Count() ||
                                 newPlugins.Any(newPlugin => !oldPlugins.Contains(newPlugin));

            // Platform order does not matter; only a different count, or a platform missing from
            // the current list, counts as a change.
            var devicesChanged = newConfiguration.SupportedPlatforms.Count() != this.SimulatorConfiguration.SupportedPlatforms.Count() ||
                                 newConfiguration.SupportedPlatforms.Except(this.SimulatorConfiguration.SupportedPlatforms).Any();


            // Both change flags are computed first because they compare against the configuration
            // as it stood before this call.
            this.SimulatorConfiguration.ApplyConfiguration(newConfiguration);
            if (devicesChanged)
            {
                this.SimulatorDialogViewModel.UpdateSupportedDevices();
            }

            if (pluginsChanged)
            {
                this.SimulatorPluginsService.RefreshPluginsJS();
            }

            this.SimulatorViewModel.Reload();
            // The watcher is always stopped and is restarted on the base path with a match-all
            // pattern only for a local file-system project, so switching to a non-local project
            // leaves it stopped.
            this.Watcher.Stop();
            if (this.SimulatorConfiguration.IsLocalFileSystemProject())
            {
                this.Watcher.Start(this.SimulatorConfiguration.BasePath, "*.*");
            }
        }

        protected override string CommunicationChannel
        {
            get { return "IceSimulatorConfig"; }
        }
    }
}
