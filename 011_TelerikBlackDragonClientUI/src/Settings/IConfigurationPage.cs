/*
 * A settings page that is given an ISettings object and can save settings.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    using Telerik.BlackDragon.Common.Settings;

    public interface IConfigurationPage
    {
        ISettings Settings { get; set; }

        void SaveSettings();
    }
}
