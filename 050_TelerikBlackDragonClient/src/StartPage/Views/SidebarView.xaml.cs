using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for SidebarView.xaml
    /// </summary>
    public partial class SidebarView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML holds a single named grid for sidebar content.
        /// </summary>
        public SidebarView()
        {
            InitializeComponent();
        }
    }
}
