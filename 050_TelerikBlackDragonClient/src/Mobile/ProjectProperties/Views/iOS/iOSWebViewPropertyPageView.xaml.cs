/*
 * A user control with no code-behind behavior beyond loading its XAML markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    public partial class iOSWebViewPropertyPageView : UserControl
    {
        public iOSWebViewPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
