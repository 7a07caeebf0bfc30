/*
 * Shows a plugin integration dialog. Its title is the identifier from the view model's export
 * metadata, and its data context is a view model that the export factory creates anew on each Show
 * call.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public class PluginIntegrationDialogServiceBase<TViewModel> : IPluginIntegrationDialogService
    {
        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public ExportFactory<TViewModel, IIdentifiable> ViewModelFactory { get; set; }

        public void Show()
        {
            this.DialogService.ShowDialog<IPluginIntegrationDialog>(dialog =>
            {
                dialog.Title = this.ViewModelFactory.Metadata.Identifier;
                dialog.DataContext = this.ViewModelFactory.CreateExport().Value;
            });
        }
    }
}
