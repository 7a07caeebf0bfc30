namespace Telerik.BlackDragon.Client.Simulator
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;

    /// <summary>
    /// The simulated device: its frame, its status bar and the app's page, scaled by the zoom and
    /// turned with the orientation.
    /// </summary>
    [Export]
    public partial class SimulatorView : UserControl
    {
        [ImportingConstructor]
        public SimulatorView(SimulatorViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// The status bar strip above the page, which screenshots draw on top of the page's capture.
        /// </summary>
        public FrameworkElement StatusBar
        {
            get { return this.StatusBarElement; }
        }
    }
}
