namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Sends the running simulator a refresh when the project's contents changed, or its whole new configuration
    /// when that changed.
    /// </summary>
    [Export(typeof(ISimulatorChangeNotification))]
    public class SimulatorChangeNotification : ISimulatorChangeNotification
    {
        [Import]
        public ISimulatorService SimulatorService { get; set; }

        [Import]
        public ISimulatorConfigurationService SimulatorConfigurationService { get; set; }

        [Import]
        public ICommunicationService CommunicationService { get; set; }

        /// <inheritdoc/>
        public void OnContentsChanged(IWelmelinProject project, bool configurationChanged)
        {
            // Not awaited, so the project's event handler returns at once.
            this.OnContentsChangedAsync(project, configurationChanged);
        }

        private async Task OnContentsChangedAsync(IWelmelinProject project, bool configurationChanged)
        {
            string channel = CommunicationConstants.LifetimeChannel;
            string message = CommunicationConstants.LifetimeRefresh;
            if (configurationChanged)
            {
                channel = CommunicationConstants.SimulatorConfigChannel;
                message = JsonConvert.SerializeObject(await this.SimulatorConfigurationService.GetConfigurationAsync(project));
            }

            // The channels carry the running simulator's prefix, set when its project's monitoring started.
            if (this.SimulatorService.IsSimulatorRunning)
            {
                this.CommunicationService.SendMessage(channel, message);
            }
        }
    }
}
