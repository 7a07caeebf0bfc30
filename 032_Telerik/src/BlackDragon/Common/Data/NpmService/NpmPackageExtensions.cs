/*
 * Checks whether an npm package lists a version, returning false for a null package or version
 * map.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService
{
	public static class NpmPackageExtensions
    {
        public static bool ContainsVersion(this NpmPackage npmPackage, string version)
        {
            return npmPackage != null && npmPackage.Versions != null && npmPackage.Versions.ContainsKey(version);
        }
    }
}
