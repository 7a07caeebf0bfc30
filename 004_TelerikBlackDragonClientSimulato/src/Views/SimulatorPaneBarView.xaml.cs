/*
 * A pane bar control whose binding source is the view model MEF supplies.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Simulator.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class SimulatorPaneBarView : UserControl
    {
        public SimulatorPaneBarView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The property has only a setter. The value is used only as the DataContext.
        /// </summary>
        [Import]
        internal SimulatorPaneBarViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }
    }
}
