/*
 * Dialog for editing an npm plugin's variables, bound to the dependency view model passed to
 * Initialize, with a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.Modules.NativeScript;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.Views
{
    [Export(typeof(INpmPluginVariablesDialog))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NpmPluginVariablesDialog : Dialog, INpmPluginVariablesDialog
    {
        public NpmPluginVariablesDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Until this is called, the dialog's bindings have no data source.
        /// </summary>
        public void Initialize(IDependencyViewModel dependencyViewModel)
        {
            this.DataContext = dependencyViewModel;
        }

        private void OnCancelClick(object sender, RoutedEventArgs eventArgs)
        {
            this.Close(false);
        }

        /// <summary>
        /// OK and Cancel differ only in the flag passed to Close: true here, false for Cancel.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs eventArgs)
        {
            this.Close(true);
        }
    }
}
