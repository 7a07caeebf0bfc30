/*
 * Provides the wizard item that creates a new backend application and turns it into a project key.
 * ProjectName is required and checked by a custom validator, and it is checked again whenever the
 * base class reports a changed application list. GetProjectKeyAsync runs CreateApplicationAsync
 * inside the base busy action, which first creates the application remotely and then asks the
 * plugin integration service for its key. Derived classes choose the application source and the
 * integration service through MEF imports, as the AppFeedback variant here does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core.Services;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.UI.Validators;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    public abstract class PluginIntegrationProjectCreationViewModel : PluginIntegrationItemViewModelBase, IValidationSupportViewModel
    {
        /// <summary>
        /// Both fields start empty rather than null, so the bindings and the IsNullOrEmpty check
        /// read a string at once.
        /// </summary>
        private string projectName = string.Empty;
        private string description = string.Empty;

        /// <summary>
        /// Submitting needs a non-empty name, no validation errors and no running busy action,
        /// which keeps a second create call from starting while one is in progress.
        /// </summary>
        public override bool IsReadyToSubmit
        {
            get
            {
                return !string.IsNullOrEmpty(this.ProjectName) && !this.HasErrors && !this.IsBusy;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                // Equal values return early, so no change notification is raised.
                if (this.description == value)
                {
                    return;
                }

                this.description = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Required rejects an empty name; ProjectNameValidator.ValidateProjectName adds its own
        /// rules.
        /// </summary>
        [Required]
        [CustomValidation(typeof(ProjectNameValidator), "ValidateProjectName")]
        public string ProjectName
        {
            get
            {
                return this.projectName;
            }

            set
            {
                if (this.projectName == value)
                {
                    return;
                }

                this.projectName = value;
                // Validation runs on each distinct assignment, so HasErrors and IsReadyToSubmit
                // follow the typed name.
                this.ValidateAndRaisePropertyChanged(this.ProjectName);
            }
        }

        /// <summary>
        /// Exposes the names of the loaded applications, one per entry in Applications.
        /// </summary>
        public IEnumerable<string> UsedItemNames
        {
            get { return this.Applications.Select(app => app.Name); }
        }

        public async override Task<string> GetProjectKeyAsync()
        {
            // The busy action shows "Generating ..." while the application is created and the key
            // fetched.
            return await this.ExecuteBusyActionAsync(this.CreateApplicationAsync, "Generating ...");
        }

        protected override void OnApplicationsChanged()
        {
            base.OnApplicationsChanged();

            // Checks the current name again once the application list changes, because the list
            // can change after the name was entered.
            this.ValidateAndRaisePropertyChanged(() => this.ProjectName, this.ProjectName);
        }

        private async Task<string> CreateApplicationAsync()
        {
            // The new application is always of Hybrid type and belongs to the tenant of the
            // signed-in account.
            var tapApplication = new TapApplication
                                     {
                                         Type = ApplicationType.Hybrid,
                                         Name = this.ProjectName,
                                         AccountId = this.AuthenticationService.GetTenant().Id,
                                         Description = this.Description
                                     };
            // The key request below needs the Id that the server assigns to the created
            // application.
            var createdTapApplication = await this.TapRemoteClient.CreateApplication(tapApplication);

            // Passes true here, while the selection item passes false for an existing application.
            string projectKey = await this.PluginIntegrationService.GetProjectKeyAsync(createdTapApplication.Id, true);

            return projectKey;
        }
    }
}

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Modules.Cordova.Services;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Mobile.Services;

    /// <summary>
    /// AppFeedback version of the creation item, grouped by its own contract name and placed before
    /// the selection part.
    /// </summary>
    [PageItemViewModelExport("AppFeedbackPluginIntegrationPageItem", typeof(IPluginIntegrationPageItemViewModel), "PluginIntegrationProjectCreationPagePart", Name = "Create new AppFeedback project", Before = "PluginIntegrationProjectSelectionPagePart", HintsTitle = "Create New AppFeedback Project")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AppFeedbackPluginIntegrationProjectCreationViewModel : PluginIntegrationProjectCreationViewModel
    {
        public override IEnumerable<string> Hints
        {
            get
            {
                return PluginIntegrationProjectPageItemsHintsProvider.AppFeedbackProjectCreationHints;
            }
        }

        /// <summary>
        /// Binds the item to AppFeedback applications and to the integration service exported as
        /// "com.telerik.feedback".
        /// </summary>
        [Import(typeof(AppFeedbackService))]
        protected override ITapApplicationTypeService ApplicationsService { get; set; }

        [Import("com.telerik.feedback", typeof(IPluginIntegrationService))]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}
