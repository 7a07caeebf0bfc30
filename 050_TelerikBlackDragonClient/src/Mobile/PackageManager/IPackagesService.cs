/*
 * Asynchronously imports into a project node, at a destination path, one of three sources: a
 * package downloaded from a URI, an archive package filtered by a path under an import mode, or a
 * plugin archive.
 */
using System;
using System.Threading.Tasks;
using SharpCompress.Archives;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public interface IPackagesService
    {
        Task ImportRemotePackageAsync(WelmelinProjectNode projectNode, Uri downloadUri, string destinationPath);

        Task ImportPackageAsync(WelmelinProjectNode projectNode, IArchive archivePackage, string filterPath, string destinationPath, ImportMode importMode);

        Task ImportPluginAsync(WelmelinProjectNode projectNode, IArchive archivePackage, string destinationPath);
    }
}
