/*
 * Manages image files addressed by file system references: it checks whether they exist, adds them
 * from file contents, and removes and opens them.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IMobilePropertiesImageService
    {
        bool ImageExists(FileSystemReference imageReference);

        void AddImage(IFileContents fileContents, FileSystemReference imageReference);

        void RemoveImage(FileSystemReference imageReference);

        void OpenImage(FileSystemReference imageReference);
    }
}
