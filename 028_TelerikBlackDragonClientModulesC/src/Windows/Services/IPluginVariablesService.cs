/*
 * Declares saving a plugin's dependency variables, chosen by plugin identifier, for the project
 * that the given metadata describes.
 */
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Windows.Services
{
    public interface IPluginVariablesService
    {
        void SaveVariables(string pluginIdentifier, IDependencyVariables variables, IProjectMetadata projectMetadata);
    }
}
