using System;
using System.IO;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Contains references for frequently used folders, file names and extensions.
    /// </summary>
    public static class FileSystemConstants
    {
        /// <summary>
        /// Identifies the Telerik top level folder.
        /// </summary>
        public const string TelerikFolderName = "Telerik";

        /// <summary>
        /// Identifies the application folder.
        /// </summary>
        public const string ApplicationFolderName = "BlackDragon";

        /// <summary>
        /// Identifies the properties folder.
        /// </summary>
        public const string PropertiesFolderName = "Properties";

        /// <summary>
        /// Identifies the plugins folder.
        /// </summary>
        public const string PluginsFolderName = "Plugins";

        /// <summary>
        /// Identifies the App Contents folder.
        /// </summary>
        public const string AppContentsFolderName = "app";

        /// <summary>
        /// Identifies the App_Resources folder.
        /// </summary>
        public const string AppResourcesFolderName = "App_Resources";

        /// <summary>
        /// Identifies the Android folder.
        /// </summary>
        public const string AppResourcesAndroidFolderName = "Android";

        /// <summary>
        /// Identifies the iOS folder.
        /// </summary>
        public const string AppResourcesiOSFolderName = "iOS";

        /// <summary>
        /// Identifies the WP8 folder.
        /// </summary>
        public const string AppResourcesWP8FolderName = "WP8";

        /// <summary>
        /// Identifies the Resources folder.
        /// </summary>
        public const string ResourcesFolderName = "Resources";

        /// <summary>
        /// Identifies the Cordova resources folder.
        /// </summary>
        public const string CordovaResourcesFolderName = "Cordova";

        /// <summary>
        /// Identifies the NativeScript resources folder.
        /// </summary>
        public const string NativeScriptResourcesFolderName = "NativeScript";

        /// <summary>
        /// Gets the local application data folder path.
        /// </summary>
        public static readonly string LocalApplicationDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TelerikFolderName, ApplicationFolderName);
    }
}
