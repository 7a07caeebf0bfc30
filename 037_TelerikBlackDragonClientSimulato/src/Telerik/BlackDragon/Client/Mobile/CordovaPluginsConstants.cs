namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Provides constants for the CPM.
    /// </summary>
    public static class CordovaPluginsConstants
    {
        /// <summary>
        /// The name of the cordova_plugins.js file.
        /// </summary>
        public const string CordovaPluginJsFileName = "cordova_plugins.js";
    }
}
