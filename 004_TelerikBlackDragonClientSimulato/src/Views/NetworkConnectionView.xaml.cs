using System.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class NetworkConnectionView : UserControl
    {
        public NetworkConnectionView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model MEF supplies is the view's binding source.
        /// </summary>
        [Import]
        internal NetworkConnectionViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
