/*
 * Code-behind for a user control that only loads its XAML; unless one is set, it inherits its
 * DataContext from the element that hosts it.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for iOSBackgroundModesPropertyPageView.xaml
    /// </summary>
    public partial class iOSBackgroundModesPropertyPageView : UserControl
    {
        public iOSBackgroundModesPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
