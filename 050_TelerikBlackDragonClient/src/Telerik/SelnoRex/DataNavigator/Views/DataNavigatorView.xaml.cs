using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.DataNavigator.Views;

namespace Telerik.SelnoRex.DataNavigator.Views
{
    /// <summary>
    /// Interaction logic for DataNavigatorView.xaml
    /// </summary>
    public partial class DataNavigatorView : UserControl
    {

        public DataNavigatorView()
        {
            // Named parts must exist before the visual state is set.
            this.InitializeComponent();
            this.InitializeVisualState();
        }

        private void InitializeVisualState()
        {
            // The property pane starts closed, with no transition animation.
            VisualStateManager.GoToState(this, "CloseProperties", false);
        }

    }
}
