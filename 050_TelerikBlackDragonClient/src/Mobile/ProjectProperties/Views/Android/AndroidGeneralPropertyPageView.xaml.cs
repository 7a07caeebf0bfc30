/*
 * Code-behind for a user control that only loads its XAML markup, where its layout and bindings
 * live.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.Android
{
    using System.Windows.Controls;

    public partial class AndroidGeneralPropertyPageView : UserControl
    {
        public AndroidGeneralPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
