/*
 * Opens the dialog that edits a plugin's variables, handing it the plugin's view model.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client;
    using Telerik.BlackDragon.Client.Modules.Cordova.Services;
    using Telerik.BlackDragon.Client.Modules.Cordova.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Views;

    [Export(typeof(IPluginVariablesEditorService))]
    internal class PluginVariablesEditorService : IPluginVariablesEditorService
    {
        [Import]
        public IDialogService DialogService { get; set; }

        public void EditPluginVariables(PluginViewModel pluginViewModel)
        {
            // The initializer callback passes the view model into the dialog, and the call's
            // result is discarded, so this method returns without waiting for the dialog to close.
            this.DialogService.ShowDialogAsync<PluginVariablesDialog>(
                pluginVariablesDialog => pluginVariablesDialog.Initialize(pluginViewModel));
        }
    }
}
