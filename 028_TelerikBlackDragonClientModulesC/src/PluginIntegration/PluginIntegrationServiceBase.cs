/*
 * Holds the shared flow for configuring a Cordova plugin integration, while subclasses supply the
 * identifiers, version, service type and variables. CanAutoConfigure compares the installed plugin
 * version with the required one. GetProjectKeyAsync either takes the app id as the key or enables
 * an application service and reads the key from it. Configure then writes the chosen variables to
 * the current project under the plugin identifier.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public abstract class PluginIntegrationServiceBase : IPluginIntegrationService
    {
        [Import]
        public IPluginVariablesHelper PluginVariablesHelper { get; set; }

        [Import]
        public IAppServicesService AppServicesService { get; set; }

        public abstract string ConfigureTitle { get; }

        public bool CanAutoConfigure
        {
            get { return this.GetCurrentPluginVersionSupportsVariables(); }
        }

        public virtual bool SupportsAppId
        {
            get { return false; }
        }

        protected abstract string ApiKeyPropertyName { get; }
        protected abstract string ApplicationServiceType { get; }
        protected abstract System.Version RequiredPluginVersion { get; }
        protected abstract string PluginIdentifier { get; }
        protected abstract IDictionary<string, string> VariableDescriptions { get; }

        public void Configure(IDependencyVariables varaibles)
        {
            this.PluginVariablesHelper.SetVariablesOnCurrentProject(this.PluginIdentifier, varaibles);
        }

        public abstract Task<IDependencyVariables> GetDefaultVariablesAsync(string projectKey);

        public abstract IDependencyVariables GetSimpleConfigurableVariables();

        /// <summary>
        /// Any name missing from the subclass's descriptions throws KeyNotFoundException rather
        /// than returning null.
        /// </summary>
        public string GetVariableDescription(string variableName)
        {
            return this.VariableDescriptions[variableName];
        }

        public async Task<string> GetProjectKeyAsync(string appId, bool isNewApp)
        {
            string projectKey = null;

            if (this.SupportsAppId)
            {
                projectKey = appId;
            }
            else
            {
                var appServices = await this.EnableApplicationServiceAsync(appId, isNewApp);
                // The key is read from the returned service data under the subclass's property
                // name, which is AppId for AppFeedback; EnableApplicationServiceAsync returns an
                // existing service only when that property is present.
                projectKey = (string)appServices[this.ApiKeyPropertyName];
            }

            return projectKey;
        }

        private async Task<ApplicationServiceData> EnableApplicationServiceAsync(string appId, bool isNewApp)
        {
            var appInfo = new ApplicationInfo() { AppId = appId };

            ApplicationServiceData applicationService = null;
            // New apps skip the lookup and always get a freshly enabled service.
            if (!isNewApp)
            {
                var existingAppServices = await this.AppServicesService.GetApplicationServices(appInfo);

                var currentAppService = existingAppServices.FirstOrDefault(s => s.Type == this.ApplicationServiceType);
                // An existing service of the right type that lacks the key property is not reused;
                // the code falls through and enables the service again.
                if (currentAppService != null && currentAppService.ContainsKey(this.ApiKeyPropertyName))
                {
                    applicationService = currentAppService;
                }
            }

            if (applicationService == null)
            {
                applicationService = new ApplicationServiceData() { Type = this.ApplicationServiceType };
                applicationService = await this.AppServicesService.EnableApplicationService(appInfo, applicationService);
            }

            return applicationService;
        }

        private bool GetCurrentPluginVersionSupportsVariables()
        {
            System.Version pluginVersion;
            var hasPluginVersion = this.PluginVariablesHelper.TryGetPluginVersion(this.PluginIdentifier, out pluginVersion);

            // A plugin whose version cannot be read counts as not supporting variables. With a
            // required 1.5.0, an installed 1.4.9 also fails the check, while 1.5.0 itself
            // qualifies.
            return hasPluginVersion && pluginVersion >= this.RequiredPluginVersion;
        }
    }
}
