/*
 * Holds the application-list handling shared by plugin integration page items. Once MEF has filled
 * the imports, OnImportsSatisfied hooks up the applications service: a loading event shows a busy
 * message, and a loaded event copies the service's list into Applications and clears that message.
 * An immediate check also covers a list that was already loaded before the handlers were attached.
 * Subclasses supply the services, readiness, hints and project key, and they react to each new
 * list through OnApplicationsChanged.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    public abstract class PluginIntegrationItemViewModelBase : BusyViewModel, IPluginIntegrationPageItemViewModel, IPartImportsSatisfiedNotification
    {
        private IEnumerable<TapApplicationModel> applications;

        [Import]
        public ITapRemoteClient TapRemoteClient { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public IPluginIntegrationProjectPageItemsHintsProvider PluginIntegrationProjectPageItemsHintsProvider { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public IEnumerable<TapApplicationModel> Applications
        {
            get
            {
                return this.applications;
            }

            private set
            {
                // The check compares references, so assigning the same collection instance again
                // raises no change notification and does not call OnApplicationsChanged.
                if (this.applications != value)
                {
                    this.applications = value;
                    this.RaisePropertyChanged("Applications");

                    this.OnApplicationsChanged();
                }
            }
        }

        public string NextPageIdentifier
        {
            get 
            { 
                // This is a fixed next page, which the project page uses when the plugin cannot be
                // auto-configured.
                return "PluginIntegrationCodeSnippetsPage"; 
            }
        }

        public abstract bool IsReadyToSubmit { get; }

        public abstract IEnumerable<string> Hints { get; }

        protected abstract ITapApplicationTypeService ApplicationsService { get; set; }

        protected abstract IPluginIntegrationService PluginIntegrationService { get; set; }

        /// <summary>
        /// Overrides must call this base method, or the loading handlers are never attached and
        /// Applications stays null.
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
            this.ApplicationsService.ApplicationsLoading += (s, e) => this.SetBusyIndication("Loading ...");
            this.ApplicationsService.ApplicationsLoaded += (s, e) => this.InitalizeApplications();

            this.InitalizeApplications();
        }

        public abstract Task<string> GetProjectKeyAsync();

        protected virtual void OnApplicationsChanged()
        {
        }

        private void InitalizeApplications()
        {
            // While the service reports that nothing is loaded, this method does nothing and
            // leaves any busy message in place until the loaded event calls it again.
            if (this.ApplicationsService.AreApplicationsLoaded)
            {
                this.Applications = this.ApplicationsService.Applications;
                this.ClearBusyIndication();
            }
        }
    }
}
