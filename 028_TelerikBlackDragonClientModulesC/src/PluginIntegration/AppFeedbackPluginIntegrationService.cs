/*
 * Supplies the AppFeedback plugin's settings to the shared integration flow in the base class: its
 * identifier, the minimum plugin version 1.5.0, the application service type, the key property
 * name and the default plugin variables. GetDefaultVariablesAsync starts from
 * GetSimpleConfigurableVariables, so the shake flag is always present. It then adds the project
 * key and a feedback API address built from remote configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    [Export("com.telerik.feedback", typeof(IPluginIntegrationService))]
    public class AppFeedbackPluginIntegrationService : PluginIntegrationServiceBase
    {
        private const string ApiKey = "API_KEY";
        private const string EnableShake = "ENABLE_SHAKE";
        private const string ApiUrl = "API_URL";

        /// <summary>
        /// Only ENABLE_SHAKE has a description here; the base's GetVariableDescription indexes this
        /// dictionary, so asking it for API_KEY or API_URL throws KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<string, string> variableDescriptions = new Dictionary<string, string>()
        {
            { "ENABLE_SHAKE", "Show feedback on device shake" }
        };

        private static readonly System.Version requiredPluginVersion = new System.Version(1, 5, 0);

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        public override bool SupportsAppId
        {
            // Once the installed plugin is at least 1.5.0, the base's GetProjectKeyAsync uses the
            // app id itself as the project key instead of enabling a feedback application service.
            get { return this.CanAutoConfigure; }
        }

        public override string ConfigureTitle
        {
            get { return "Configure feedback settings"; }
        }

        protected override string ApiKeyPropertyName
        {
            get { return "AppId"; }
        }

        protected override string ApplicationServiceType
        {
            get { return "feedback"; }
        }

        protected override Version RequiredPluginVersion
        {
            get { return AppFeedbackPluginIntegrationService.requiredPluginVersion; }
        }

        protected override string PluginIdentifier
        {
            get { return "com.telerik.feedback"; }
        }

        protected override IDictionary<string, string> VariableDescriptions
        {
            get { return AppFeedbackPluginIntegrationService.variableDescriptions; }
        }

        public async override Task<IDependencyVariables> GetDefaultVariablesAsync(string projectKey)
        {
            var variables = this.GetSimpleConfigurableVariables();
            variables.SetValue(ApiKey, projectKey);

            var remoteGeneralSection = await this.ConfigurationService.GetRemoteSectionAsync<IRemoteGeneralSection>().OnDefaultScheduler();

            // The AppFeedback address is resolved against this base by the standard URI rules. If
            // the base lacks a trailing slash, a relative value replaces the base's last path
            // segment, and an absolute value replaces the base entirely.
            var backendApiBaseUri = new Uri(remoteGeneralSection.TapApiAddress);
            var appFeedbackBaseUri = new Uri(backendApiBaseUri, remoteGeneralSection.AppFeedbackApiAddress);

            variables.SetValue(ApiUrl, appFeedbackBaseUri.AbsoluteUri);

            return variables;
        }

        public override IDependencyVariables GetSimpleConfigurableVariables()
        {
            var variables = new Common.Data.DependencyVariables.DependencyVariables();
            variables.SetValue(EnableShake, true);

            return variables;
        }
    }
}
