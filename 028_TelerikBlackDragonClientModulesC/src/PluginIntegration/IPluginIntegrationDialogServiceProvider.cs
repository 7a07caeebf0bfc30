/*
 * Looks up the integration dialog service for a plugin identifier, and the returned bool tells
 * whether one was found.
 */
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public interface IPluginIntegrationDialogServiceProvider
    {
        bool TryGetDialogService(string pluginIdentifier, out IPluginIntegrationDialogService dialogService);
    }
}
