using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views.Sidebar
{
    /// <summary>
    /// Interaction logic for SidebarStartView.xaml
    /// </summary>
    public partial class SidebarStartView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML declares no content for the start section yet.
        /// </summary>
        public SidebarStartView()
        {
            InitializeComponent();
        }
    }
}
