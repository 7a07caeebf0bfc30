/*
 * User control whose code-behind only loads its XAML markup; there is no view model import or
 * other logic here.
 */
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;

namespace Telerik.SelnoRex.iOS.Views
{
    /// <summary>
    /// Interaction logic for ProvisioningSettingsView.xaml
    /// </summary>
    public partial class ProvisioningSettingsView : UserControl
    {
        public ProvisioningSettingsView()
        {
            InitializeComponent();
        }
    }
}
