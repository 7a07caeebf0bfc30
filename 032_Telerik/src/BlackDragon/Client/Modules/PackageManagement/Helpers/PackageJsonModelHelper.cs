/*
 * Derives a project's package.json reference by combining the project reference with that fixed
 * file name, so callers share one location rule.
 */
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Helpers
{
    public static class PackageJsonModelHelper
    {
        public static FileSystemReference GetPackageJsonFileReference(FileSystemReference projectFileReference)
        {
            return projectFileReference.CreateCombinedFilePath("package.json");
        }
    }
}
