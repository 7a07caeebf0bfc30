using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class NetworkConnectionView : UserControl
    {
        /// <summary>
        /// No view model is imported here. Bindings resolve against the inherited DataContext.
        /// </summary>
        public NetworkConnectionView()
        {
            this.InitializeComponent();
        }
    }
}
