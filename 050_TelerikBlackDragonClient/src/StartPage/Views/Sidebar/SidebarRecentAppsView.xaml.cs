using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.StartPage.Views.Sidebar
{
    /// <summary>
    /// Interaction logic for SidebarRecentAppsView.xaml
    /// </summary>
    [Export]
    public partial class SidebarRecentAppsView
    {
        /// <summary>
        /// Exported through MEF so the host can compose this view; the sidebar places it with its view model.
        /// </summary>
        public SidebarRecentAppsView()
        {
            this.InitializeComponent();
        }
    }
}
