using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Simulator.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class OrientationView : UserControl
    {
        public OrientationView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The orientation is the simulated device's, which its view model keeps.
        /// </summary>
        [Import]
        internal SimulatorViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
