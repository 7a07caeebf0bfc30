/*
 * Builds paths inside the web browser package's cache directory and extracts embedded assembly
 * resources into it. DeploymentDirectory asks PackageCacheHelper for the cache path of the package
 * identifier, and each other path joins that directory with a fixed subfolder name.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.Helpers;

    public static class WebBrowserResourcesHelper
    {
        public const string WebBrowserDirectoryName = "WebBrowser";

        public const string ContentDirectoryName = "Content";

        private const string WebBrowserCacheDirectoryName = "WebBrowserCache";

        /// <summary>
        /// This is the same string as the bootstrapper's package identifier, so both resolve to the
        /// same cache path and cached-state checks.
        /// </summary>
        private const string WebBrowserPackageIdentifier = "WebBrowserPackage";

        public static string DeploymentDirectory
        {
            get
            {
                return PackageCacheHelper.GetCachePath(WebBrowserPackageIdentifier);
            }
        }

        public static string DeploymentWebBrowserDirectory
        {
            get
            {
                // For example, if the cache path were C:\Cache\Pkg, this would return
                // C:\Cache\Pkg\WebBrowser on Windows.
                return Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, WebBrowserResourcesHelper.WebBrowserDirectoryName);
            }
        }

        public static string DeploymentContentDirectory
        {
            get
            {
                return Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, WebBrowserResourcesHelper.ContentDirectoryName);
            }
        }

        public static string DeploymentWebBrowserCacheDirectory
        {
            get
            {
                return Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, WebBrowserCacheDirectoryName);
            }
        }

        public static async Task ExtractResourcesAsync(string folderToDeploy, Assembly assembly, IFileSystemHelper fileSystemHelper)
        {
            // Extraction always targets DeploymentDirectory, and folderToDeploy is passed on to
            // the assembly extension method.
            await assembly.ExtractResourcesAsync(WebBrowserResourcesHelper.DeploymentDirectory, folderToDeploy, fileSystemHelper);
        }
    }
}
