/*
 * Provides the wizard item that picks an existing backend application and resolves the identifier
 * the plugin needs. A selected application makes the item ready to submit; GetProjectKeyAsync then
 * runs, under a "Loading ..." busy state, either the application's own Id or a key fetched from
 * the integration service, depending on SupportsAppId. An AppFeedback subclass supplies the
 * concrete imports.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    public abstract class PluginIntegrationProjectSelectionViewModel : PluginIntegrationItemViewModelBase, IPartImportsSatisfiedNotification
    {
        private TapApplicationModel selectedItem;

        /// <summary>
        /// Submitting needs only a selection; IsBusy is not part of this check.
        /// </summary>
        public override bool IsReadyToSubmit
        {
            get
            {
                return this.SelectedItem != null;
            }
        }

        public TapApplicationModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // Setting the same model again raises no change notification.
                if (this.selectedItem == value)
                {
                    return;
                }

                this.selectedItem = value;
                this.RaisePropertyChanged("SelectedItem");
            }
        }

        public override async Task<string> GetProjectKeyAsync()
        {
            // Reads SelectedItem when the call starts; with no selection, applicationModel.Id
            // below throws a NullReferenceException.
            return await this.ExecuteBusyActionAsync(() => this.GetProjectKeyAsync(this.SelectedItem), "Loading ...");
        }

        private async Task<string> GetProjectKeyAsync(TapApplicationModel applicationModel)
        {
            // When the service accepts application ids, the Id is returned without a remote call;
            // otherwise the key is requested with false, which differs from the true passed after
            // creating a new application.
            var apiIdentifier = this.PluginIntegrationService.SupportsAppId
                ? applicationModel.Id
                : await this.PluginIntegrationService.GetProjectKeyAsync(applicationModel.Id, false);

            return apiIdentifier;
        }
    }
}

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Modules.Cordova.Services;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Mobile;

    /// <summary>
    /// AppFeedback selection item; After matches the creation item's Before so the two keep the
    /// same order.
    /// </summary>
    [PageItemViewModelExport("AppFeedbackPluginIntegrationPageItem", typeof(IPluginIntegrationPageItemViewModel), "PluginIntegrationProjectSelectionPagePart", Name = "Use existing AppFeedback project", After = "PluginIntegrationProjectCreationPagePart", HintsTitle = "Use Existing AppFeedback Project")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AppFeedbackPluginIntegrationProjectSelectionViewModel : PluginIntegrationProjectSelectionViewModel
    {
        public override IEnumerable<string> Hints
        {
            get
            {
                return PluginIntegrationProjectPageItemsHintsProvider.AppFeedbackProjectSelectionHints;
            }
        }

        [Import(typeof(AppFeedbackService))]
        protected override ITapApplicationTypeService ApplicationsService { get; set; }

        [Import("com.telerik.feedback", typeof(IPluginIntegrationService))]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}
