namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    /// <summary>
    /// The dialog that hosts a plugin integration wizard; its view model and title are set by whoever shows it.
    /// </summary>
    public interface IPluginIntegrationDialog : IDialog
    {
    }
}
