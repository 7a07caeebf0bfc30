/*
 * A user control whose only code loads its XAML layout in the constructor, adding no members.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    public partial class iOSDeploymentVersionPropertyPageView : UserControl
    {
        public iOSDeploymentVersionPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
