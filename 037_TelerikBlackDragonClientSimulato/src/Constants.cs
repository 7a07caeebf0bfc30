using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Provides constants for the simulators.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The local URL prefix.
        /// </summary>
        public const string LocalUrlPrefix = "local://simulator/";

        /// <summary>
        /// The file protocol prefix.
        /// </summary>
        public const string FileProtocolPrefix = "file://";

        /// <summary>
        /// The index file name.
        /// </summary>
        public const string IndexFileName = "index.html";

        /// <summary>
        /// The width and height of the images for the touch origin cursor.
        /// </summary>
        public const int TouchCursorSize = 32;

        /// <summary>
        /// The category separator for the two parts of the category.
        /// </summary>
        public const string AnalyticsCategorySeparator = "_";

        /// <summary>
        /// The separator for the action value.
        /// </summary>
        public const string AnalyticsValueSeparator = ".";

        /// <summary>
        /// The base Category for the Simulator
        /// </summary>
        public const string AnalyticsBaseCategory = "Simulator";

        /// <summary>
        /// The Category for Simulator devices
        /// </summary>
        public const string AnalyticsDevicesCategory = "Devices";

        /// <summary>
        /// The Category for Simulator commands
        /// </summary>
        public const string AnalyticsCommandsCategory = "Commands";

        /// <summary>
        /// The Category for Simulator os versions
        /// </summary>
        public const string AnalyticsOsVersionsCategory = "OsVersions";

        /// <summary>
        /// The Category for Simulator network types
        /// </summary>
        public const string AnalyticsNetworkTypesCategory = "NetworkTypes";

        /// <summary>
        /// Device change.
        /// </summary>
        public const string AnalyticsChangeDeviceCommandId = "Change device";

        /// <summary>
        /// OS version change.
        /// </summary>
        public const string AnalyticsChangeOsVersionCommandId = "Change OS version";

        /// <summary>
        /// Simulator "Portrait/Landscape" command ID.
        /// </summary>
        public const string AnalyticsFlipCommandId = "Flip";

        /// <summary>
        /// Simulator "Rotate Left" command ID.
        /// </summary>
        public const string AnalyticsRotateLeftCommandId = "Rotate left";

        /// <summary>
        /// Simulator "Rotate Right" command ID.
        /// </summary>
        public const string AnalyticsRotateRightCommandId = "Rotate right";

        /// <summary>
        /// Simulator "Refresh" command ID.
        /// </summary>
        public const string AnalyticsRefreshCommandId = "Refresh";

        /// <summary>
        /// Simulator "Reload" command ID.
        /// </summary>
        public const string AnalyticsReloadCommandId = "Reload";

        /// <summary>
        /// Simulator "Take screenshot" command ID.
        /// </summary>
        public const string AnalyticsTakeScreenshotCommandId = "Take screenshot";

        /// <summary>
        /// Simulator "Show developer tools" command ID.
        /// </summary>
        public const string AnalyticsShowDevToolsCommandId = "Show DevTools";

        /// <summary>
        /// Simulator "Change Network Type" command ID.
        /// </summary>
        public const string AnalyticsChangeNetworkTypeCommandId = "Change network type";
    }
}
