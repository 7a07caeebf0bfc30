/*
 * Holds string contract names for the resources, Cordova and NativeScript framework
 * configurations, so every user of a contract shares one spelling.
 */
namespace Telerik.BlackDragon.Client.Mobile.FrameworkMetadata
{
    public static class FrameworkConfigurationConstants
    {
        public const string ResourcesConfigurationContract = "ResourcesFrameworkConfiguration";

        public const string CordovaConfigurationContract = "CordovaFrameworkConfiguration";

        public const string NativeScriptConfigurationContract = "NativeScriptFrameworkConfiguration";
    }
}
