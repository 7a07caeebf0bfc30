/*
 * Declares awaitable create-directory, create, save and delete operations. Each takes the owning
 * project node and a file system reference, and create and save also take the file contents.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    public interface IServerStorageProxyService
    {
        Task CreateDirectory(WelmelinProjectNode projectNode, FileSystemReference reference);

        Task Create(WelmelinProjectNode projectNode, FileSystemReference reference, IFileContents contents);

        Task Save(WelmelinProjectNode projectNode, FileSystemReference reference, IFileContents contents);

        Task Delete(WelmelinProjectNode projectNode, FileSystemReference reference);
    }
}
