/*
 * Offers a configuration wizard after a Cordova plugin is installed from the marketplace. After
 * composition it subscribes to the plugin-installed event. For each installation it maps renamed
 * identifiers, checks whether an integration dialog exists, asks the user with the plugin's
 * display name, and on a yes closes the package manager dialog and opens the wizard on the
 * synchronization context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using Telerik.BlackDragon.Client.Modules.Cordova.Properties;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    public class MarketplacePluginIntegrationController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IPluginMarketplaceService PluginMarketplaceService { get; set; }

        [Import]
        public ICordovaPluginMarketplaceService CordovaPluginMarketplaceService { get; set; }

        [Import]
        public IPluginIntegrationDialogServiceProvider PluginIntegrationDialogServiceProvider { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public IFrameworkMetadataService<ICordovaVersionsMetadata> CordovaMetadataService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// The subscription can only be made here, because the marketplace service is an imported
        /// property and is not set when the constructor runs.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.CordovaPluginMarketplaceService.PluginInstalled += (s, e) =>
            {
                // The returned task is not awaited, so the event handler returns while the prompt
                // is still pending.
                this.CheckIfConfigurationNeeded(e.Identifier, e.Version);
            };
        }

        private async Task CheckIfConfigurationNeeded(string pluginIdentifier, string version)
        {
            var originalIdentifier = pluginIdentifier;
            // Example: an install of "com.telerik.plugin.telerikanalytics" looks up the dialog
            // registered for "com.telerik.plugin.eqatecanalytics".
            if (this.renamedPlugins.ContainsKey(pluginIdentifier))
            {
                pluginIdentifier = this.renamedPlugins[pluginIdentifier];
            }

            IPluginIntegrationDialogService pluginWizardService;
            if (this.PluginIntegrationDialogServiceProvider.TryGetDialogService(pluginIdentifier, out pluginWizardService))
            {
                // The name is looked up with the identifier as installed, because the marketplace
                // still lists it under that name; if no name is found, the mapped identifier is
                // shown instead.
                var pluginName = await this.GetPluginName(originalIdentifier, version);
                pluginName = pluginName ?? pluginIdentifier;

                var result = await this.MessageDisplayService.ShowMessage(
                    string.Format(Resources.PluginIntegrationConfirmationMessage, pluginName),
                    Resources.PluginIntegrationConfirmationCaption,
                    MessageBoxButton.YesNo,
                    NotificationImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Posted to the captured context so the dialogs are handled there; the package
                    // manager is closed before the wizard opens.
                    this.SynchronizationContext.Post(() =>
                    {
                        this.DialogService.CloseDialog<IPackageManager>();
                        pluginWizardService.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Maps an identifier as installed to the identifier its integration dialog is registered
        /// under.
        /// </summary>
        private readonly Dictionary<string, string> renamedPlugins = new Dictionary<string, string>
        {
            { "com.telerik.plugin.telerikanalytics", "com.telerik.plugin.eqatecanalytics" }
        };

        /// <summary>
        /// Fetches every Cordova marketplace plugin and matches the identifier and then the version
        /// exactly with case-sensitive string equality. The first match wins, and the result is
        /// null when either is missing.
        /// </summary>
        private async Task<string> GetPluginName(string identifier, string version)
        {
            var plugins = await this.PluginMarketplaceService.GetPluginsAsync(ProjectFramework.Cordova);
            var plugin = plugins.FirstOrDefault(p => p.Identifier == identifier);
            if (plugin != null)
            {
                var pluginVersion = plugin.Versions.FirstOrDefault(p => p.Version == version);
                if (pluginVersion != null)
                {
                    return pluginVersion.Name;
                }
            }

            return null;
        }
    }
}
