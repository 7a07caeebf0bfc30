/*
 * Registers the analytics plugin's integration service under the plugin identifier and supplies
 * what the shared base class needs: the API key property name, the service type, the minimum
 * plugin version and descriptions for the user-facing variables. GetDefaultVariablesAsync builds
 * on GetSimpleConfigurableVariables, so the two tracking switches are always present and off, and
 * the project key is added on top. A second class exports the matching dialog service under the
 * same identifier, so lookups by plugin id find both the service and its dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core.Services;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    /// <summary>
    /// The contract name equals PluginIdentifier, so importers that ask for
    /// "com.telerik.plugin.telerikanalytics" receive this service.
    /// </summary>
    [Export("com.telerik.plugin.telerikanalytics", typeof(IPluginIntegrationService))]
    public class EqatecPluginIntegrationService : PluginIntegrationServiceBase
    {
        /// <summary>
        /// Variable names written into the plugin's dependency variables; PRODUCT_ID carries the
        /// project key.
        /// </summary>
        private const string ProductId = "PRODUCT_ID";
        private const string AutoTrackKendoEvents = "AUTO_TRACK_KENDO_EVENTS";
        private const string AutoTrackKendoExceptions = "AUTO_TRACK_EXCEPTIONS";

        /// <summary>
        /// Only the two tracking switches get descriptions; PRODUCT_ID has no entry here.
        /// </summary>
        private static readonly IDictionary<string, string> variableDescriptions
            = new Dictionary<string, string>
              {
                  { AutoTrackKendoEvents, "Automatic app feature tracking" },
                  { AutoTrackKendoExceptions, "Automatic exceptions tracking" }
              };

        /// <summary>
        /// Static so every instance reports the same minimum version, 3.3.2.
        /// </summary>
        private static readonly Version requiredPluginVersion = new Version(3, 3, 2);

        public override string ConfigureTitle
        {
            get
            {
                return "Configure tracking settings";
            }
        }

        /// <summary>
        /// Property name "Id" is handed to the base class as the name of the API key.
        /// </summary>
        protected override string ApiKeyPropertyName
        {
            get
            {
                return "Id";
            }
        }

        protected override string ApplicationServiceType
        {
            get
            {
                return "analytics";
            }
        }

        protected override Version RequiredPluginVersion
        {
            get
            {
                return requiredPluginVersion;
            }
        }

        protected override string PluginIdentifier
        {
            get
            {
                return "com.telerik.plugin.telerikanalytics";
            }
        }

        protected override IDictionary<string, string> VariableDescriptions
        {
            get
            {
                return variableDescriptions;
            }
        }

        /// <summary>
        /// Completes synchronously: for projectKey "abc" the result holds
        /// AUTO_TRACK_KENDO_EVENTS=false, AUTO_TRACK_EXCEPTIONS=false and PRODUCT_ID="abc".
        /// </summary>
        public override Task<IDependencyVariables> GetDefaultVariablesAsync(string projectKey)
        {
            IDependencyVariables defaults = this.GetSimpleConfigurableVariables();

            defaults.SetValue(ProductId, projectKey);

            return Task.FromResult(defaults);
        }

        /// <summary>
        /// Creates a new DependencyVariables on each call, so a caller such as
        /// GetDefaultVariablesAsync can add values without changing later results.
        /// </summary>
        public override IDependencyVariables GetSimpleConfigurableVariables()
        {
            var result = new DependencyVariables();
            result.SetValue(AutoTrackKendoEvents, false);
            result.SetValue(AutoTrackKendoExceptions, false);

            return result;
        }
    }
}

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Composition;
    using Telerik.BlackDragon.Client.Modules.Cordova.Services;
    using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;

    /// <summary>
    /// NonShared gives each import its own dialog service; the identifier links it to the service
    /// above.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [IdentifiableExport(typeof(IPluginIntegrationDialogService), Identifier = "com.telerik.plugin.telerikanalytics")]
    public class EqatecPluginIntegrationDialogService : PluginIntegrationDialogServiceBase<EqatecPluginIntegrationDialogViewModel>
    {
    }
}
