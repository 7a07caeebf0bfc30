/*
 * Maps plain-text commands that arrive on the IceLifetime channel onto the simulator view model:
 * refresh, unload, and setting or clearing the busy flag.
 */
namespace Telerik.BlackDragon.Client.Simulator.Controllers
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;

    public class LifetimeController : MessageObservingControllerBase
    {
        private readonly SimulatorViewModel simulatorViewModel;

        [ImportingConstructor]
        public LifetimeController(SimulatorViewModel simulatorViewModel)
        {
            this.simulatorViewModel = simulatorViewModel;
        }

        protected override void OnMessageReceived(CommunicationMessage message)
        {
            // The whole message text is the command, and matching is exact and case-sensitive; any
            // other text is ignored.
            switch (message.Message)
            {
                case "Refresh":
                    this.simulatorViewModel.Refresh();
                    break;
                case "Unload":
                    this.simulatorViewModel.UnloadSimulator();
                    break;
                case "SetBusy":
                    this.simulatorViewModel.IsBusy = true;
                    break;
                case "SetNotBusy":
                    this.simulatorViewModel.IsBusy = false;
                    break;
                default:
                    break;
            }
        }

        protected override string CommunicationChannel
        {
            get { return "IceLifetime"; }
        }
    }
}
