/*
 * Supplies the ProjectSelectionLocation text that the base hints provider reads, naming the user's
 * Telerik Platform account, and is exported as IPluginIntegrationProjectPageItemsHintsProvider.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.PluginIntegration
{
    [Export(typeof(IPluginIntegrationProjectPageItemsHintsProvider))]
    public class PluginIntegrationProjectPageItemsHintsProvider : PluginIntegrationProjectPageItemsHintsProviderBase
    {
        protected override string ProjectSelectionLocation
        {
            get
            {
                return "your Telerik Platform account";
            }
        }
    }
}
