/*
 * Registers the AppFeedback plugin's dialog service under the plugin identifier; all showing
 * behavior comes from the generic base, paired with the AppFeedback wizard view model, with a new
 * instance per import.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    [IdentifiableExport(typeof(Services.IPluginIntegrationDialogService), Identifier = "com.telerik.feedback")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AppFeedbackPluginIntegrationDialogService : PluginIntegrationDialogServiceBase<AppFeedbackPluginIntegrationDialogViewModel>
    {
    }
}
