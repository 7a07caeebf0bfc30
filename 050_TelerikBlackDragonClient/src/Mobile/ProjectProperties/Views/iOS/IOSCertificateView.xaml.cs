/*
 * Code-behind for a WPF user control; its constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    public partial class iOSDeveloperProfilePropertyPageView : UserControl
    {
        public iOSDeveloperProfilePropertyPageView()
        {
            InitializeComponent();
        }
    }
}
