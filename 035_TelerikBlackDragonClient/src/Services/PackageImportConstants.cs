/*
 * A shared filter labeled Archive Files that matches the zip, rar and 7z extensions.
 */
namespace Telerik.BlackDragon.Client.Services
{
	public static class PackageImportConstants
	{
		public static readonly FileTypeFilter ArchiveFilesFilter = new FileTypeFilter("Archive Files", new[] { "zip", "rar", "7z" });
	}
}
