/*
 * A pane content control bound to the same view model type as the pane bar view.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Simulator.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class SimulatorPaneContentView : UserControl
    {
        public SimulatorPaneContentView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF sets this once composition is done, and XAML bindings resolve against it.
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
