using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    /// <summary>
    /// A pane that shows one view, created on first display rather than when the pane is composed.
    /// </summary>
    abstract class ViewPane<TView> : SimulatorPaneBase
    {
        [Import]
        public Lazy<TView> View { get; set; }

        public override object Content
        {
            get { return this.View.Value; }
        }
    }
}
