using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
    /// <summary>
    /// The plugin list, filters, details and commands that both marketplace tabs show.
    /// </summary>
    public partial class PluginMarketplaceView : UserControl
    {
        public PluginMarketplaceView()
        {
            this.InitializeComponent();
        }
    }
}
