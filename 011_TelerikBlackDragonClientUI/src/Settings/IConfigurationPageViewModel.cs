/*
 * View model form of a settings page: it holds an ISettings object and can save settings.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    using Telerik.BlackDragon.Common.Settings;

    public interface IConfigurationPageViewModel
    {
        ISettings Settings { get; set; }

        void SaveSettings();
    }
}
