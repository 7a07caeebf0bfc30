/*
 * Stores the iOS status bar style as its enum name in project metadata and falls back to Default
 * when the property is missing or unparseable.
 */
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public static class MobileProjectMetadataStatusBarExtensions
    {
        public const string StatusBarStyleProperty = "iOSStatusBarStyle";

        public static iOSStatusBarStyle GetStatusBarStyle(this IProjectMetadata projectMetadata)
        {
            iOSStatusBarStyle statusBarStyle;
            // TryParse fails on a null property, so a project with no stored style gets Default.
            if (System.Enum.TryParse<iOSStatusBarStyle>(projectMetadata.GetProperty(StatusBarStyleProperty, null), out statusBarStyle))
            {
                return statusBarStyle;
            }

            return iOSStatusBarStyle.Default;
        }

        public static void SetStatusBarStyle(this IProjectMetadata projectMetadata, iOSStatusBarStyle statusBarStyle)
        {
            projectMetadata.SetProperty(MobileProjectMetadataStatusBarExtensions.StatusBarStyleProperty, statusBarStyle.ToString());
        }
    }
}
