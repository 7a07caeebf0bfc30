using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views.Sidebar
{
    /// <summary>
    /// Interaction logic for SidebarTutorialsView.xaml
    /// </summary>
    public partial class SidebarTutorialsView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML lists the tutorial links.
        /// </summary>
        public SidebarTutorialsView()
        {
            InitializeComponent();
        }
    }
}
