/*
 * Relative resource folders for Android, its xml subfolder, iOS and WP8, each ending in a
 * backslash, plus the config.xml file name.
 */
namespace Telerik.BlackDragon.Client.Configuration
{
    internal static class ConfigurationConstants
    {
        public const string AndroidXmlAppResourcesPath = @"Android\xml\";
        public const string AndroidAppResourcesPath = @"Android\";
        public const string iOSAppResourcesPath = @"iOS\";
        public const string WP8AppResourcesPath = @"WP8\";
        public const string ConfigXmlName = "config.xml";
    }
}
