/*
 * Finds the dialog service for a plugin identifier among all exported dialog services, matching
 * their metadata identifier by an ordinal, case-sensitive comparison. Framework metadata is read
 * once, when composition satisfies the imports, and is used to redirect obsoleted plugin
 * identifiers to their replacement before the search. TryGetDialogService therefore depends on
 * OnImportsSatisfied having run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Common.CordovaPlugins;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IPluginIntegrationDialogServiceProvider))]
    public class PluginIntegrationDialogServiceProvider : IPluginIntegrationDialogServiceProvider, IPartImportsSatisfiedNotification
    {
        private ICordovaVersionsMetadata cordovaMetadata;

        [ImportMany(typeof(IPluginIntegrationDialogService), AllowRecomposition = true)]
        public IEnumerable<Lazy<IPluginIntegrationDialogService, IIdentifiable>> PluginIntegrationDialogServices { get; set; }

        [Import]
        public ICordovaMetadataService CordovaMetadataService { get; set; }

        public bool TryGetDialogService(string pluginIdentifier, out IPluginIntegrationDialogService dialogService)
        {
            // Example: if the metadata lists plugin A as obsoleted by B, a request for A returns
            // B's dialog service; an identifier not in the list is searched as given.
            var obsoletedPluginData = this.cordovaMetadata.ObsoletedIntegratedPlugins.GetValueOrDefault(pluginIdentifier);
            if (obsoletedPluginData != null)
            {
                pluginIdentifier = obsoletedPluginData.ObsoletedBy;
            }

            // Only the matching entry's Lazy value is created; when nothing matches, the
            // null-conditional leaves dialogService null and the method returns false.
            dialogService = this.PluginIntegrationDialogServices
                .FirstOrDefault(item => item.Metadata.Identifier.Equals(pluginIdentifier, StringComparison.Ordinal))?
                .Value;

            return dialogService != null;
        }

        public void OnImportsSatisfied()
        {
            this.cordovaMetadata = this.CordovaMetadataService.GetFrameworkMetadata();
        }
    }
}
