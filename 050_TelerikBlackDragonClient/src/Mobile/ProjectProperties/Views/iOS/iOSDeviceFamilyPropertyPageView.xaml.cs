/*
 * Code-behind for a user control that only loads its XAML; unless set, its DataContext is
 * inherited from its parent element.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for iOSDeviceFamilyPropertyPageView.xaml
    /// </summary>
    public partial class iOSDeviceFamilyPropertyPageView : UserControl
    {
        public iOSDeviceFamilyPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
