/*
 * Holds the fixed strings the data navigator uses: its window title and tooltip, an identifier,
 * title and tooltip for each of three commands, and two image file names.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator
{
    public static class DataNavigatorConstants
    {
        public const string DataNavigatorTitleText = "Data Navigator";
        public const string DataNavigatorToolTip = "Show Data Navigator";
        
        /// <summary>
        /// Identifiers are dotted names under a DataNavigator prefix; the navigator view model adds
        /// RefreshDataNavigatorIdentifier as the last entry of every context menu it builds.
        /// </summary>
        public const string OpenDataItemPropertiesIdentifier = "DataNavigator.OpenDataItemProperties";
        public const string OpenDataItemPropertiesTitleText = "Properties";
        public const string OpenDataItemPropertiesToolTip = "Open the properties pane";

        public const string CloseDataItemPropertiesIdentifier = "DataNavigator.CloseDataItemProperties";
        public const string CloseDataItemPropertiesTitleText = "Close Properties";
        public const string CloseDataItemPropertiesToolTip = "Close the properties pane";

        public const string RefreshDataNavigatorIdentifier = "DataNavigator.RefreshDataNavigator";
        public const string RefreshDataNavigatorTitleText = "Refresh";
        public const string RefreshDataNavigatorToolTip = "Refresh Data Navigator";

        public const string OpenedImageUri = "Opened.png";
        public const string ClosedImageUri = "Closed.png";
    }
}
