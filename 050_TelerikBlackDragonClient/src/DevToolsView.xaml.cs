using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Interaction logic for DevToolsView.xaml
    /// </summary>
    public partial class DevToolsView : UserControl
    {
        public DevToolsView()
        {
            // Loads the empty XAML layout.
            InitializeComponent();
        }
    }
}
