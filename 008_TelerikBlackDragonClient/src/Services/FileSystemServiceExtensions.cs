/*
 * Adapters over IFileSystemService that wrap a string or byte array in a MemoryFileContents before
 * handing it to the service's create or save call. IsTextFileAsync goes the other way: it loads a
 * file's contents and asks those contents whether they are text.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Common.IO;

    public static class FileSystemServiceExtensions
    {
        /// <summary>
        /// Synchronous, like the underlying CreateNew; the text is passed through in memory rather
        /// than streamed.
        /// </summary>
        public static void CreateNew(this IFileSystemService fileSystemService, FileSystemReference newItem, string contents)
        {
            fileSystemService.CreateNew(newItem, new MemoryFileContents(contents));
        }

        public static Task SaveContentAsync(this IFileSystemService fileSystemService, FileSystemReference fileSystemReference, string currentContents)
        {
            return fileSystemService.SaveContentsAsync(fileSystemReference, new MemoryFileContents(currentContents));
        }

        public static Task SaveContentAsync(this IFileSystemService fileSystemService, FileSystemReference fileSystemReference, byte[] currentContents)
        {
            return fileSystemService.SaveContentsAsync(fileSystemReference, new MemoryFileContents(currentContents));
        }

        /// <summary>
        /// Reads the whole file before deciding, so checking a large file costs a full load.
        /// </summary>
        public static async Task<bool> IsTextFileAsync(this IFileSystemService fileSystemService, FileSystemReference fileSystemReference)
        {
            var currentContents = await fileSystemService.GetContentsAsync(fileSystemReference);
            return currentContents.IsTextFile();
        }
    }
}
