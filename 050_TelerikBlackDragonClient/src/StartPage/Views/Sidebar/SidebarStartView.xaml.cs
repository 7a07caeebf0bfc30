using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views.Sidebar
{
    /// <summary>
    /// Interaction logic for SidebarStartView.xaml
    /// </summary>
    public partial class SidebarStartView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML lists the create and open links of the start section.
        /// </summary>
        public SidebarStartView()
        {
            InitializeComponent();
        }
    }
}
