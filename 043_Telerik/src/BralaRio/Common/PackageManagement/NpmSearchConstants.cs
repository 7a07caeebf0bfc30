/*
 * Holds the twenty-entry search page size used to map indexes to pages.
 */
namespace Telerik.BlackDragon.Common.PackageManagement
{
    public static class NpmSearchConstants
    {
        public const int DefaultWindowSize = 20;
    }
}
