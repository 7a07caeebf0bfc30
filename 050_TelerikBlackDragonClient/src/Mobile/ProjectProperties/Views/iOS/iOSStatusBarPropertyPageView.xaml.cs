/*
 * Code-behind for a user control that only loads its XAML; unless one is set, its DataContext is
 * inherited from its parent element.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for iOSStatusbarPropertyPageView.xaml
    /// </summary>
    public partial class iOSStatusBarPropertyPageView : UserControl
    {
        public iOSStatusBarPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
