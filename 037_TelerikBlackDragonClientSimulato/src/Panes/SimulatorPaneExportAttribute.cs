using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    /// <summary>
    /// Indicates that the class should be exported as a simulator pane.
    /// </summary>
    public class SimulatorPaneExportAttribute : PaneExportAttribute
    {
        /// <summary>
        /// Exports under the ISimulatorPane contract, so only importers of that contract see the
        /// pane.
        /// </summary>
        public SimulatorPaneExportAttribute(string identifier)
            : base(typeof(ISimulatorPane), identifier)
        {
        }
    }
}
