/*
 * Declares a single operation that shows a plugin integration dialog.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    public interface IPluginIntegrationDialogService
    {
        void Show();
    }
}
