/*
 * Adds a shorter ImportPackageAsync overload that imports a whole archive in ReplaceExisting mode,
 * passing null as the filter path.
 */
using System.Threading.Tasks;
using SharpCompress.Archives;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public static class PackagesServiceExtensions
    {
        public static Task ImportPackageAsync(this IPackagesService packageService,
            WelmelinProjectNode projectNode, IArchive archivePackage, string destinationPath)
        {
            return packageService.ImportPackageAsync(projectNode, archivePackage, null, destinationPath, ImportMode.ReplaceExisting);
        }
    }
}
