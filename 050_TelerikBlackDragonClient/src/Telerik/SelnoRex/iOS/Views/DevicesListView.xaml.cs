/*
 * User control whose code-behind only loads its XAML markup and adds no behaviour.
 */
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;

namespace Telerik.SelnoRex.iOS.Views
{
    public partial class DevicesListView : UserControl
    {
        public DevicesListView()
        {
            InitializeComponent();
        }
    }
}
