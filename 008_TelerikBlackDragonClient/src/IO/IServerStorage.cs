/*
 * Asynchronous file operations on the server, each scoped to an ApplicationInfo: creating
 * directories and files, saving, copying, renaming and deleting. Each method returns a Task, so
 * callers await it to learn when the operation finished or faulted.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    public interface IServerStorage
    {
        Task CreateDirectory(ApplicationInfo applicationInfo, FileSystemReference reference);
        Task Create(ApplicationInfo applicationInfo, FileSystemReference reference, IFileContents contents);
        Task Save(ApplicationInfo applicationInfo, FileSystemReference reference, IFileContents contents);
        Task Copy(ApplicationInfo applicationInfo, FileSystemReference source, FileSystemReference destination);
        Task Rename(ApplicationInfo applicationInfo, FileSystemReference source, FileSystemReference destination);
        Task Delete(ApplicationInfo applicationInfo, FileSystemReference reference);
    }
}
