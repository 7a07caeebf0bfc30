/*
 * A dialog for a plugin view model: callers construct it, then call Initialize, which makes the
 * view model the data context for its XAML bindings. The close handler shuts the dialog.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.BlackDragon.Client.Modules.Cordova.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.Views
{
    public partial class PluginVariablesDialog : Dialog
    {
        public PluginVariablesDialog()
        {
            this.InitializeComponent();
        }

        public void Initialize(PluginViewModel pluginViewModel)
        {
            this.DataContext = pluginViewModel;
        }

        private void OnCloseClick(object sender, RoutedEventArgs eventArgs)
        {
            this.Close();
        }
    }
}
