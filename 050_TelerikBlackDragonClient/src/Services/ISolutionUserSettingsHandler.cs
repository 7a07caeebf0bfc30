/*
 * Callbacks that load settings from a supplied stream and save settings to one.
 */
using System.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ISolutionUserSettingsHandler
    {
        void OnLoadSettings(Stream settingsStream);

        void OnSaveSettings(Stream settingsStream);
    }
}
