/*
 * Key string for the environment settings page.
 */
namespace Telerik.BlackDragon.Client.UI.Windows
{
    public static class EnvironmentSettingsKeys
    {
        public const string EnvironmentPageKey = "EnvironmentPageKey";
    }
}
