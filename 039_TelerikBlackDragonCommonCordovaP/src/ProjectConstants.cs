/*
 * Shared names for Cordova project settings and files, plus the ids of particular plugins.
 */
namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public static class CordovaConstants
    {
        /// <summary>
        /// GetPluginsJS rewrites this prefix to NewNamespacePrefix using identical inline literals,
        /// so a change here must also be made there.
        /// </summary>
        public const string DeprecatedNamespacePrefix = "org.apache.cordova.core";

        public const string NewNamespacePrefix = "org.apache.cordova";   

        public const string PluginsPropertyName = "CorePlugins";

        public const string PluginsPropertySeparator = ";";

        public const string PluginVariablesPropertyName = "CordovaPluginVariables";

        public const string PluginsPackageIdentifier = "Plugins";

        /// <summary>
        /// GetPluginsJS expects this file directly inside each plugin's folder.
        /// </summary>
        public const string PluginConfigFileName = "plugin.xml";

        public const string CordovaJsonFileName = "Cordova.json";    
    }

    public static class CordovaPluginsIdentifiers
    {
        public const string EqatecAnalyticsPlugin = "com.telerik.plugin.eqatecanalytics";

        public const string TelerikAnalyticsPlugin = "com.telerik.plugin.telerikanalytics";

        public const string AppFeedbackPlugin = "com.telerik.feedback";

        public const string LivePatchPlugin = "com.telerik.LivePatch";
    }
}
