/*
 * Declares an operation that opens editing of a plugin view model's variables.
 */
using Telerik.BlackDragon.Client.Modules.Cordova.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    public interface IPluginVariablesEditorService
    {
        void EditPluginVariables(PluginViewModel pluginViewModel);
    }
}
