/*
 * Bridge between the inspect-element flow and the simulator load service. It reports whether
 * inspect mode was requested, toggles node searching in the developer tools and replays a left
 * click at the position stored on SimulatorLoadService.
 */
using System.Runtime.CompilerServices;

using Telerik.BlackDragon.Client.Simulator.Services;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public class InspectElementBridge
    {
        private readonly SimulatorLoadService simulatorLoadService;
        private bool isInspectModeTriggered;

        public InspectElementBridge(SimulatorLoadService simulatorLoadService, bool isInspectModeTriggered)
        {
            this.simulatorLoadService = simulatorLoadService;
            this.isInspectModeTriggered = isInspectModeTriggered;
        }

        public bool GetIsInspectModeTriggered()
        {
            return this.isInspectModeTriggered;
        }

        public void InspectElement()
        {
            // The flag is cleared after the first toggle, so later calls to
            // GetIsInspectModeTriggered return false.
            this.simulatorLoadService.DevTools.ExecuteScript("InspectElementBridge.toggleSearchingForNode();");
            this.isInspectModeTriggered = false;
        }

        public void SimulateClick()
        {
            var inspectElementPosition = this.simulatorLoadService.InspectElementPosition;
            // The int casts truncate coordinates to whole pixels, so 120.7 becomes 120.
            this.simulatorLoadService.Simulator.SimulateLeftButtonClick((int)inspectElementPosition.X, (int)inspectElementPosition.Y);
        }
    }
}
