/*
 * Supplies the simulator's panes through the shared pane service base, wrapping each lazy MEF
 * import of a pane and its metadata in a LazilyImportedSimulatorPane.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Simulator.Panes;
using Telerik.BlackDragon.Client.UI.Services;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	[Export(typeof(IPaneService<ISimulatorPane>))]
	internal class SimulatorPaneService : PaneServiceBase<ISimulatorPane>
	{
		[ImportingConstructor]
		public SimulatorPaneService(IInteractionContext interactionContext)
			: base(interactionContext)
		{
		}

		protected override IInteractable ImportPane(System.Lazy<ISimulatorPane, IInteractable> lazyImport)
		{
			return new LazilyImportedSimulatorPane(lazyImport);
		}
	}
}
