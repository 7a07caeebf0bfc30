/*
 * File storage on the client, addressed by FileSystemReference under ClientRootPath. It maps
 * references to local paths, reads contents, checks whether an item exists, and creates, saves,
 * copies, renames and deletes files and directories. Create and Save each accept either
 * IFileContents or a raw Stream.
 */
using System.IO;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    public interface ILocalStorage
    {
        string ClientRootPath
        {
            get;
        }

        string GetClientPath(FileSystemReference reference);
        IFileContents GetContents(FileSystemReference reference);
        bool Exists(FileSystemReference reference);
        void CreateDirectory(FileSystemReference reference);
        void Create(FileSystemReference reference, IFileContents contents);
        void Create(FileSystemReference reference, Stream stream);
        void Save(FileSystemReference reference, IFileContents contents);
        void Save(FileSystemReference reference, Stream stream);
        void Copy(FileSystemReference source, FileSystemReference destination);
        void Rename(FileSystemReference source, FileSystemReference destination);
        void Delete(FileSystemReference reference);
    }
}
