/*
 * Lets a lazily imported simulator pane, with its IInteractable metadata, stand in as an
 * ISimulatorPane; LazilyImportedPaneBase supplies all behaviour.
 */
using System;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    public class LazilyImportedSimulatorPane : LazilyImportedPaneBase<ISimulatorPane, IInteractable>, ISimulatorPane
    {
        public LazilyImportedSimulatorPane(Lazy<ISimulatorPane, IInteractable> pane)
            : base(pane)
        {
        }
    }
}
