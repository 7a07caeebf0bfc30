/*
 * Ties an imported integration dialog to a view model found by MEF. After composition it makes the
 * view model the dialog's data context and uses the view model's metadata identifier as the dialog
 * title.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    [Export]
    public class PluginIntegrationDialogHolder<TViewModel> : IPartImportsSatisfiedNotification
    {
        [Import(typeof(IPluginIntegrationDialog))]
        public Dialog PluginIntegrationDialog { get; set; }

        [Import]
        public Lazy<TViewModel, IIdentifiable> ViewModel { get; private set; }

        public void OnImportsSatisfied()
        {
            // Reading Value creates the lazily imported view model here, at the point the holder's
            // imports are complete.
            this.PluginIntegrationDialog.DataContext = this.ViewModel.Value;
            this.PluginIntegrationDialog.Title = this.ViewModel.Metadata.Identifier;
        }
    }
}
