/*
 * A popup user control with no code-behind logic; constructing it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.Common
{
    public partial class WebViewInformationPopup : UserControl
    {
        public WebViewInformationPopup()
        {
            this.InitializeComponent();
        }
    }
}
