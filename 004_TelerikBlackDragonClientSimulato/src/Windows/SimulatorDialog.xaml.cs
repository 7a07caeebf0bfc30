namespace Telerik.BlackDragon.Client.Simulator
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;
    using Telerik.BlackDragon.Client.Simulator.Views;

    /// <summary>
    /// The simulator window: the tool bar of the dialog's view model over the simulated device, with
    /// the bar of side panes, the open pane and, while they are open, the developer tools beside it.
    /// It keeps its place and size in the settings.
    /// </summary>
    [Export]
    public partial class SimulatorDialog : Window
    {
        private readonly SimulatorDialogViewModel viewModel;
        private readonly ISimulatorSettings settings;

        [ImportingConstructor]
        public SimulatorDialog(SimulatorDialogViewModel viewModel, SimulatorView simulatorView, SimulatorPaneBarView paneBarView, SimulatorPaneContentView paneContentView, DevToolsView devToolsView, ISimulatorSettings settings)
        {
            this.InitializeComponent();
            this.viewModel = viewModel;
            this.settings = settings;
            this.DataContext = viewModel;
            this.SimulatorViewHost.Content = simulatorView;
            this.PaneBarHost.Content = paneBarView;
            this.PaneContentHost.Content = paneContentView;
            this.DevToolsHost.Content = devToolsView;
            this.Closing += (sender, e) => this.SavePlacement();
        }

        /// <summary>
        /// Shows the window, extracts the simulator's content once, then lists the project's devices;
        /// picking the first device loads the app.
        /// </summary>
        public async void ShowSimulator()
        {
            this.Top = this.settings.WindowTop;
            this.Left = this.settings.WindowLeft;
            this.Width = this.settings.WindowWidth;
            this.Height = this.settings.WindowHeight;
            this.WindowState = this.settings.WindowMaximized ? WindowState.Maximized : WindowState.Normal;
            this.Show();

            await this.viewModel.SimulatorBootstrapper.BootstrapSimulatorIfNeededAsync();
            this.viewModel.UpdateSupportedDevices();
        }

        private void SavePlacement()
        {
            this.settings.WindowMaximized = this.WindowState == WindowState.Maximized;
            var bounds = this.RestoreBounds;
            if (!bounds.IsEmpty)
            {
                this.settings.WindowTop = bounds.Top;
                this.settings.WindowLeft = bounds.Left;
                this.settings.WindowWidth = bounds.Width;
                this.settings.WindowHeight = bounds.Height;
            }

            Properties.Settings.Default.Save();
        }
    }
}
