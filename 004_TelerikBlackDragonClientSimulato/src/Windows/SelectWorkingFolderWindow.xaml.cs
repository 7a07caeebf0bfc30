namespace Telerik.BlackDragon.Client.Simulator
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;

    /// <summary>
    /// Asks for the app to simulate when the command line named none; it closes once a start page is
    /// chosen or the browse dialog is cancelled.
    /// </summary>
    [Export]
    public partial class SelectWorkingFolderWindow : Window
    {
        [ImportingConstructor]
        public SelectWorkingFolderWindow(SelectWorkingFolderViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            viewModel.CloseDoalog += (sender, e) =>
            {
                this.ShouldOpenSimulator = e.Value;
                this.Close();
            };
        }

        /// <summary>
        /// True once a start page was chosen; the simulator then opens on it.
        /// </summary>
        public bool ShouldOpenSimulator { get; private set; }
    }
}
