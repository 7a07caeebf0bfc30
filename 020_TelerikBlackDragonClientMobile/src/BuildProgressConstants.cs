/*
 * Fixed progress message texts for building an application package and for downloading packages.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public static class BuildProgressConstants
    {
        /// <summary>
        /// Ends with a space, so any text appended after it stays separated.
        /// </summary>
        public const string BuildProgressMessageForProject = "Building Application Package ";
        public const string BuildingProgressMessage = "Building in AppBuilder cloud";
        public const string DownloadingPackagesMessage = "Downloading Packages";
        public const string DownloadingApplicationPublishPackage = "Downloading Application Publish Package";
    }
}
