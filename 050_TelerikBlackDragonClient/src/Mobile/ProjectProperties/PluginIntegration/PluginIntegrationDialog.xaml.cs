/*
 * Provides the plugin integration dialog as an IPluginIntegrationDialog, with a new instance for
 * each import.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.PluginIntegration
{
    [Export(typeof(IPluginIntegrationDialog))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PluginIntegrationDialog : Dialog, IPluginIntegrationDialog
    {
        public PluginIntegrationDialog()
        {
            this.InitializeComponent();
        }
    }
}
