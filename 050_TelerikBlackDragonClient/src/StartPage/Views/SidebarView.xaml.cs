using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for SidebarView.xaml
    /// </summary>
    public partial class SidebarView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML stacks the start, recent apps and tutorials sections.
        /// </summary>
        public SidebarView()
        {
            InitializeComponent();
        }
    }
}
